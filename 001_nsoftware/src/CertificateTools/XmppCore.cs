using System;
using System.Collections;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Asn1Support;

namespace CertificateTools {
	// One roster entry of the XMPP engine (the XMPPBuddy wrapper reads it): JID, nickname, groups (one
	// per line), real name and subscription (0 none, 1 to, 2 from, 3 both, 4 remove).
	internal class BuddyRecord : ICloneable {
		private string id = "", nickName = "", group = "", realName = "";
		private int subscription;
		public BuddyRecord() { }
		public BuddyRecord(string id) { this.id = id ?? ""; }
		public string GetId() { return id; }
		public string GetNickName() { return nickName; }
		public void SetNickName(string value) { nickName = value ?? ""; }
		public string GetGroup() { return group; }
		public void SetGroup(string value) { group = value ?? ""; }
		public string GetRealName() { return realName; }
		public void SetRealName(string value) { realName = value ?? ""; }
		public int GetSubscription() { return subscription; }
		public void SetSubscription(int value) { subscription = value; }
		public object Clone() { return MemberwiseClone(); }
	}

	// One registration field (XEP-0077) of the XMPP engine's UserInfo map: its name and value.
	internal class UserInfoField : ICloneable {
		private string field = "", value = "";
		public UserInfoField() { }
		public UserInfoField(string field, string value) { this.field = field ?? ""; this.value = value ?? ""; }
		public string GetField() { return field; }
		public void SetField(string v) { field = v ?? ""; }
		public string GetValue() { return value; }
		public void SetValue(string v) { value = v ?? ""; }
		public object Clone() { return MemberwiseClone(); }
	}

	// Absent engine of the XMPP component, written from its callers. The shipped XMPP client of the
	// FtpClient part (XmppClient, async dialect) is the model; this one is synchronous: Connect opens
	// the stream to IMServer:IMPort (implicit TLS, STARTTLS when offered or required, per SSLStartMode),
	// authenticates with SASL (SCRAM-SHA-1 or PLAIN, as AuthMethods and the server allow), binds Resource
	// and starts the session. A reader thread splits the stream into stanzas, parses each with XmlEngine
	// and raises the component's events (MessageIn, Presence, SubscriptionRequest, IQ, BuddyUpdate,
	// Sync, PITrail). Calls that need an answer wait for the matching iq, up to Timeout. Roster,
	// presence, subscription, registration (XEP-0077), messages and file transfer (SI offer, in-band
	// bytestream) are supported. A Firewall (SOCKS4, SOCKS5 or an HTTP tunnel) is used when enabled.
	internal class XmppCore : ByteConstants {
		private const int ErrorNotConnected = 601, ErrorTimeout = 301, ErrorProtocol = 602, ErrorAuth = 603, ErrorIq = 604, ErrorNotSupported = 702;
		private const string NsClient = "jabber:client", NsStream = "http://etherx.jabber.org/streams";

		private IInstantMessageListener listener;
		private string productName = "", buildNumber = "";
		private string authDomain = "", authMethods = "*", imServer = "", serverDomain = "", user = "", userDomain = "", password = "", resource = "";
		private string localDirectory = "", localFile = "", localHost = "";
		private string messageHtml = "", messageOther = "", messageSubject = "", messageText = "", messageThread = "";
		private int messageType, imPort = 5222, sslProvider, sslStartMode = 3, timeout = 60, presence, idCounter;
		private bool sslEnabled;
		private string status = "", boundJid = "";
		private FirewallSettings firewall;
		private Certificate2 sslAcceptServerCert, sslCert, sslServerCert;
		private ObjectList buddies = new ObjectList();
		private Hashtable userInfo = new Hashtable();

		private TcpClient socket;
		private Stream stream;
		private Thread reader;
		private volatile bool connected, interrupted;
		private StringBuilder inText = new StringBuilder();
		private XmlEngine features;               // the last stream:features
		private System.Collections.Generic.Queue<XmlEngine> control = new System.Collections.Generic.Queue<XmlEngine>(); // stanzas during setup
		private Hashtable replies = new Hashtable(); // iq id -> XmlEngine reply
		private bool setupDone;
		private NativeException eventError, readError;

		public XmppCore(object owner, object syncRoot) : base(owner) {
			listener = owner as IInstantMessageListener;
			if (syncRoot != null) SetSyncRoot(syncRoot);
		}

		public void SetProductName(string value) { productName = value; }
		public void SetBuildNumber(string value) { buildNumber = value; }
		// An error raised by an owner's event handler: thrown when the current call ends.
		public void ReportError(NativeException e) { lock (SyncRoot) { if (eventError == null) eventError = e; } }
		private void ThrowEventError() {
			NativeException e;
			lock (SyncRoot) { e = eventError; eventError = null; }
			if (e != null) throw e;
		}

		// ---- properties ----
		public string GetAuthDomain() { return authDomain; }
		public void SetAuthDomain(string value) { authDomain = value ?? ""; }
		public string GetAuthMethods() { return authMethods; }
		public void SetAuthMethods(string value) { authMethods = value ?? ""; }
		public int GetIMPort() { return imPort; }
		public void SetIMPort(int value) { imPort = value; }
		public string GetIMServer() { return imServer; }
		public void SetIMServer(string value) { imServer = value ?? ""; }
		public string GetServerDomain() { return serverDomain; }
		public void SetServerDomain(string value) { serverDomain = value ?? ""; }
		public string GetUser() { return user; }
		public void SetUser(string value) { user = value ?? ""; }
		public string GetUserDomain() { return userDomain; }
		public void SetUserDomain(string value) { userDomain = value ?? ""; }
		public string GetPassword() { return password; }
		public void SetPassword(string value) { password = value ?? ""; }
		public string GetResource() { return resource; }
		public void SetResource(string value) { resource = value ?? ""; }
		public string GetLocalDirectory() { return localDirectory; }
		public void SetLocalDirectory(string value) { localDirectory = value ?? ""; }
		public string GetLocalFile() { return localFile; }
		public void SetLocalFile(string value) { localFile = value ?? ""; }
		public string GetLocalHost() { return localHost; }
		public void SetLocalHost(string value) { localHost = value ?? ""; }
		public string GetMessageHTML() { return messageHtml; }
		public void SetMessageHTML(string value) { messageHtml = value ?? ""; }
		public string GetMessageOtherData() { return messageOther; }
		public void SetMessageOtherData(string value) { messageOther = value ?? ""; }
		public string GetMessageSubject() { return messageSubject; }
		public void SetMessageSubject(string value) { messageSubject = value ?? ""; }
		public string GetMessageText() { return messageText; }
		public void SetMessageText(string value) { messageText = value ?? ""; }
		public string GetMessageThread() { return messageThread; }
		public void SetMessageThread(string value) { messageThread = value ?? ""; }
		public int GetMessageType() { return messageType; }
		public void SetMessageType(int value) { messageType = value; }
		public int GetTimeout() { return timeout; }
		public void SetTimeout(int value) { timeout = value; }
		public bool GetSSLEnabled() { return sslEnabled; }
		public void SetSSLEnabled(bool value) { sslEnabled = value; if (value && sslStartMode == 3) sslStartMode = 0; }
		public int GetSSLProvider() { return sslProvider; }
		public void SetSSLProvider(int value) { sslProvider = value; }
		public int GetSSLStartMode() { return sslStartMode; }
		public void SetSSLStartMode(int value) { sslStartMode = value; sslEnabled = value != 3; }
		public Certificate2 GetSSLAcceptServerCert() { return sslAcceptServerCert; }
		public void SetSSLAcceptServerCert(Certificate2 value) { sslAcceptServerCert = value; }
		public Certificate2 GetSSLCert() { return sslCert; }
		public void SetSSLCert(Certificate2 value) { sslCert = value; }
		public Certificate2 GetSSLServerCert() { return sslServerCert; }
		public FirewallSettings GetFirewall() { return firewall; }
		public void SetFirewall(FirewallSettings value) { firewall = value; }
		public bool IsConnected() { return connected; }
		public int GetPresence() { return presence; }
		public string GetStatus() { return status; }
		public ObjectList GetBuddies() { return buddies; }
		public IDictionary GetUserInfo() { return userInfo; }
		// Sets a registration field sent by Register.
		public void SetUserInputFieldName(string field, string value) { lock (SyncRoot) userInfo[field] = new UserInfoField(field, value); }

		// ---- connection ----
		private string Domain() { return serverDomain.Length > 0 ? serverDomain : userDomain.Length > 0 ? userDomain : imServer; }
		private string Host() { return imServer.Length > 0 ? imServer : Domain(); }

		public void ConnectTo(string user, string password) { SetUser(user); SetPassword(password); Connect(); }

		public void Connect() {
			if (connected) return;
			if (user.Length == 0) throw new NativeException(ErrorAuth, "No User specified.");
			Open();
			try {
				Authenticate();
				OpenStream();
				XmlEngine bind = Iq("set", "", "<bind xmlns=\"urn:ietf:params:xml:ns:xmpp-bind\">" + (resource.Length > 0 ? "<resource>" + Escape(resource) + "</resource>" : "") + "</bind>");
				boundJid = Text(bind, "/iq/bind/jid");
				if (features != null && features.HasXPath("/features/session")) Iq("set", "", "<session xmlns=\"urn:ietf:params:xml:ns:xmpp-session\"/>");
			} catch {
				Close(false);
				throw;
			}
			setupDone = true;
			if (listener != null) listener.FireConnected(0, "OK");
			ThrowEventError();
		}

		// Opens the socket and the stream, with TLS first (implicit) or through STARTTLS.
		private void Open() {
			string host = Host();
			if (host.Length == 0) throw new NativeException(ErrorNotConnected, "No IMServer or ServerDomain specified.");
			interrupted = false;
			readError = null;
			setupDone = false;
			control.Clear();
			replies.Clear();
			bool viaFirewall = firewall != null && firewall.IsEnabled() && firewall.GetProxyType() != FirewallSettings.ProxyTypeNone && firewall.GetHost().Length > 0;
			string peer = viaFirewall ? firewall.GetHost() : host;
			int peerPort = viaFirewall ? firewall.GetPort() : imPort;
			try {
				socket = new TcpClient();
				if (localHost.Length > 0) socket.Client.Bind(new System.Net.IPEndPoint(System.Net.IPAddress.Parse(localHost), 0));
				IAsyncResult ar = socket.BeginConnect(peer, peerPort, null, null);
				if (!ar.AsyncWaitHandle.WaitOne(timeout > 0 ? timeout * 1000 : Timeout.Infinite)) throw new NativeException(ErrorTimeout, "Timeout while connecting to " + peer + ".");
				socket.EndConnect(ar);
				stream = socket.GetStream();
				if (viaFirewall) OpenThroughFirewall(host);
			} catch (SocketException e) {
				socket.Close();
				throw new NativeException(e, e.ErrorCode, "Could not connect to " + peer + ": " + e.Message);
			} catch (IOException e) {
				socket.Close();
				throw new NativeException(e, ErrorNotConnected, "Connection to " + peer + " failed: " + e.Message);
			}
			if (listener != null) listener.FireConnectionStatus("Connection established", 0, "OK");
			if (sslStartMode == 1) StartTls();
			connected = true;
			reader = new Thread(ReadLoop);
			reader.IsBackground = true;
			reader.Start();
			OpenStream();
			if ((sslStartMode == 0 || sslStartMode == 2) && !(stream is SslStream)) {
				if (features.HasXPath("/features/starttls")) {
					Send("<starttls xmlns=\"urn:ietf:params:xml:ns:xmpp-tls\"/>");
					XmlEngine answer = NextControl();
					if (answer.GetXElement() != "proceed") throw new NativeException(ErrorProtocol, "The server refused STARTTLS.");
					StopReader();
					StartTls();
					reader = new Thread(ReadLoop);
					reader.IsBackground = true;
					reader.Start();
					OpenStream();
				} else if (sslStartMode == 2) throw new NativeException(ErrorProtocol, "The server does not offer STARTTLS.");
			}
		}

		// Asks the firewall for a connection to host:IMPort: SOCKS4 (with the user id), SOCKS5 (user and
		// password when a user is set), or CONNECT for the other firewall types.
		private void OpenThroughFirewall(string host) {
			int type = firewall.GetProxyType();
			string fwUser = firewall.GetUser(), fwPass = firewall.GetPassword();
			if (type == FirewallSettings.ProxyTypeSocks4) {
				byte[] ip = null;
				foreach (System.Net.IPAddress a in System.Net.Dns.GetHostAddresses(host)) if (a.AddressFamily == AddressFamily.InterNetwork) { ip = a.GetAddressBytes(); break; }
				if (ip == null) throw new NativeException(ErrorProtocol, "SOCKS4 needs an IPv4 address for " + host + ".");
				MemoryStream req = new MemoryStream();
				req.Write(new byte[] { 4, 1, (byte)(imPort >> 8), (byte)imPort }, 0, 4);
				req.Write(ip, 0, 4);
				byte[] id = Encoding.ASCII.GetBytes(fwUser);
				req.Write(id, 0, id.Length);
				req.WriteByte(0);
				stream.Write(req.ToArray(), 0, (int)req.Length);
				if (ReadRaw(8)[1] != 0x5A) throw new NativeException(ErrorProtocol, "SOCKS4 firewall refused the connection.");
			} else if (type == FirewallSettings.ProxyTypeSocks5) {
				bool auth = fwUser.Length > 0;
				stream.Write(auth ? new byte[] { 5, 2, 0, 2 } : new byte[] { 5, 1, 0 }, 0, auth ? 4 : 3);
				byte method = ReadRaw(2)[1];
				if (method == 2) {
					byte[] u = Encoding.UTF8.GetBytes(fwUser), p = Encoding.UTF8.GetBytes(fwPass);
					MemoryStream a = new MemoryStream();
					a.WriteByte(1); a.WriteByte((byte)u.Length); a.Write(u, 0, u.Length); a.WriteByte((byte)p.Length); a.Write(p, 0, p.Length);
					stream.Write(a.ToArray(), 0, (int)a.Length);
					if (ReadRaw(2)[1] != 0) throw new NativeException(ErrorProtocol, "SOCKS5 firewall authentication failed.");
				} else if (method != 0) throw new NativeException(ErrorProtocol, "SOCKS5 firewall accepts none of the offered authentication methods.");
				byte[] name = Encoding.ASCII.GetBytes(host);
				MemoryStream req = new MemoryStream();
				req.Write(new byte[] { 5, 1, 0, 3, (byte)name.Length }, 0, 5);
				req.Write(name, 0, name.Length);
				req.WriteByte((byte)(imPort >> 8)); req.WriteByte((byte)imPort);
				stream.Write(req.ToArray(), 0, (int)req.Length);
				byte[] head = ReadRaw(4);
				if (head[1] != 0) throw new NativeException(ErrorProtocol, "SOCKS5 firewall refused the connection (" + head[1] + ").");
				ReadRaw((head[3] == 1 ? 4 : head[3] == 4 ? 16 : ReadRaw(1)[0]) + 2);
			} else {
				string authorization = fwUser.Length > 0 ? "Proxy-Authorization: Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(fwUser + ":" + fwPass)) + "\r\n" : "";
				byte[] connect = Encoding.ASCII.GetBytes("CONNECT " + host + ":" + imPort + " HTTP/1.1\r\nHost: " + host + ":" + imPort + "\r\n" + authorization + "\r\n");
				stream.Write(connect, 0, connect.Length);
				StringBuilder reply = new StringBuilder();
				while (reply.Length < 4 || reply.ToString(reply.Length - 4, 4) != "\r\n\r\n") reply.Append((char)ReadRaw(1)[0]);
				string status = reply.ToString().Split(' ').Length > 1 ? reply.ToString().Split(' ')[1] : "";
				if (status != "200") throw new NativeException(ErrorProtocol, "Firewall error: " + reply.ToString().Split('\r')[0]);
			}
		}

		private byte[] ReadRaw(int count) {
			byte[] b = new byte[count];
			for (int n = 0; n < count; ) {
				int r = stream.Read(b, n, count - n);
				if (r <= 0) throw new NativeException(ErrorNotConnected, "Connection closed by the firewall.");
				n += r;
			}
			return b;
		}

		private void OpenStream() {
			lock (SyncRoot) features = null;
			Send("<?xml version=\"1.0\"?><stream:stream to=\"" + Escape(Domain()) + "\" xmlns=\"" + NsClient + "\" xmlns:stream=\"" + NsStream + "\" version=\"1.0\">");
			XmlEngine f = NextControl();
			if (!f.GetXElement().EndsWith("features", StringComparison.Ordinal)) throw new NativeException(ErrorProtocol, "Expected the stream features, got " + f.GetXElement() + ".");
			features = f;
		}

		private void StartTls() {
			SslStream ssl = new SslStream(stream, false, ValidateServer);
			try {
				X509CertificateCollection clientCerts = new X509CertificateCollection();
				ssl.AuthenticateAsClient(Domain(), clientCerts, System.Security.Authentication.SslProtocols.Tls12, false);
			} catch (Exception e) {
				throw new NativeException(e, ErrorProtocol, "TLS negotiation failed: " + e.Message);
			}
			stream = ssl;
			if (listener != null) listener.FireSSLStatus("TLS negotiated: " + ssl.SslProtocol);
		}

		private bool ValidateServer(object sender, X509Certificate cert, X509Chain chain, SslPolicyErrors errors) {
			byte[] raw = cert.GetRawCertData();
			if (sslAcceptServerCert != null) {
				byte[] expected = sslAcceptServerCert.GetEncodedData();
				if (expected != null && expected.Length == raw.Length && Convert.ToBase64String(expected) == Convert.ToBase64String(raw)) return true;
			}
			bool[] accept = { errors == SslPolicyErrors.None };
			if (listener != null) listener.FireSSLServerAuthentication(raw, cert.Subject, cert.Issuer, errors == SslPolicyErrors.None ? "OK" : errors.ToString(), accept);
			return accept[0];
		}

		// SASL: SCRAM-SHA-1 when offered and allowed, else PLAIN.
		private void Authenticate() {
			System.Collections.Generic.List<string> offered = new System.Collections.Generic.List<string>();
			if (features.HasXPath("/features/mechanisms")) {
				features.SetXPath("/features/mechanisms");
				foreach (object o in features.GetXChildren()) offered.Add(((ElementNode)o).GetText().Trim());
			}
			string mechanism = null;
			foreach (string m in new string[] { "SCRAM-SHA-1", "PLAIN" })
				if (offered.Contains(m) && (authMethods == "*" || authMethods.IndexOf(m, StringComparison.OrdinalIgnoreCase) >= 0)) { mechanism = m; break; }
			if (mechanism == null) throw new NativeException(ErrorAuth, "No supported authentication method offered (" + string.Join(",", offered.ToArray()) + ").");
			XmlEngine answer;
			if (mechanism == "PLAIN") {
				Send("<auth xmlns=\"urn:ietf:params:xml:ns:xmpp-sasl\" mechanism=\"PLAIN\">" + Convert.ToBase64String(Encoding.UTF8.GetBytes("\0" + user + "\0" + password)) + "</auth>");
				answer = NextControl();
			} else {
				string nonce = Convert.ToBase64String(Guid.NewGuid().ToByteArray()).TrimEnd('=');
				string first = "n=" + user.Replace("=", "=3D").Replace(",", "=2C") + ",r=" + nonce;
				Send("<auth xmlns=\"urn:ietf:params:xml:ns:xmpp-sasl\" mechanism=\"SCRAM-SHA-1\">" + Convert.ToBase64String(Encoding.UTF8.GetBytes("n,," + first)) + "</auth>");
				answer = NextControl();
				if (answer.GetXElement() != "challenge") throw AuthFailure(answer);
				string challenge = Encoding.UTF8.GetString(Convert.FromBase64String(answer.GetXText()));
				string r = Field(challenge, 'r'), s = Field(challenge, 's');
				int iterations = int.Parse(Field(challenge, 'i'));
				if (!r.StartsWith(nonce, StringComparison.Ordinal)) throw new NativeException(ErrorAuth, "Invalid SCRAM server nonce.");
				byte[] salted = new Rfc2898DeriveBytes(Encoding.UTF8.GetBytes(password), Convert.FromBase64String(s), iterations).GetBytes(20);
				byte[] clientKey = new HMACSHA1(salted).ComputeHash(Encoding.ASCII.GetBytes("Client Key"));
				byte[] storedKey = SHA1.Create().ComputeHash(clientKey);
				string withoutProof = "c=biws,r=" + r;
				string authMessage = first + "," + challenge + "," + withoutProof;
				byte[] signature = new HMACSHA1(storedKey).ComputeHash(Encoding.UTF8.GetBytes(authMessage));
				for (int i = 0; i < clientKey.Length; i++) clientKey[i] ^= signature[i];
				byte[] serverKey = new HMACSHA1(salted).ComputeHash(Encoding.ASCII.GetBytes("Server Key"));
				string serverSignature = Convert.ToBase64String(new HMACSHA1(serverKey).ComputeHash(Encoding.UTF8.GetBytes(authMessage)));
				Send("<response xmlns=\"urn:ietf:params:xml:ns:xmpp-sasl\">" + Convert.ToBase64String(Encoding.UTF8.GetBytes(withoutProof + ",p=" + Convert.ToBase64String(clientKey))) + "</response>");
				answer = NextControl();
				if (answer.GetXElement() == "success" && answer.GetXText().Length > 0) {
					string final = Encoding.UTF8.GetString(Convert.FromBase64String(answer.GetXText()));
					if (Field(final, 'v') != serverSignature) throw new NativeException(ErrorAuth, "The server signature does not match.");
				}
			}
			if (answer.GetXElement() != "success") throw AuthFailure(answer);
		}

		private static NativeException AuthFailure(XmlEngine answer) {
			string reason = answer.GetXChildren().Count > 0 ? ((ElementNode)answer.GetXChildren()[0]).GetName() : answer.GetXElement();
			return new NativeException(ErrorAuth, "Authentication failed: " + reason + ".");
		}

		private static string Field(string text, char name) {
			foreach (string part in text.Split(',')) if (part.Length > 1 && part[0] == name && part[1] == '=') return part.Substring(2);
			return "";
		}

		public void Disconnect() {
			if (!connected) return;
			try { Send("<presence type=\"unavailable\"/></stream:stream>"); } catch (NativeException) { }
			Close(true);
		}

		private void Close(bool notify) {
			bool was = connected;
			connected = false;
			StopReader();
			try { if (stream != null) stream.Close(); if (socket != null) socket.Close(); } catch (Exception) { }
			stream = null;
			socket = null;
			presence = 0;
			if (notify && was && listener != null) listener.FireDisconnected(0, "OK");
		}

		private void StopReader() {
			Thread t = reader;
			reader = null;
			if (t != null && t != Thread.CurrentThread) {
				// The reader notices the change of thread and stops after its current read.
				try { if (stream != null && !(stream is SslStream) && socket != null) socket.Client.Poll(0, SelectMode.SelectRead); } catch (Exception) { }
				t.Join(200);
			}
		}

		public void Interrupt() { interrupted = true; lock (SyncRoot) Monitor.PulseAll(SyncRoot); }

		public void DoEvents() {
			Thread.Sleep(1);
			ThrowEventError();
			NativeException e = readError;
			if (e != null) { readError = null; throw e; }
		}

		public void Reset() {
			Close(false);
			buddies.Clear();
			userInfo.Clear();
			authDomain = imServer = serverDomain = user = userDomain = password = localDirectory = localFile = localHost = "";
			messageHtml = messageOther = messageSubject = messageText = messageThread = status = "";
			authMethods = "*";
			resource = "IPWorks XMPP Agent";
			imPort = 5222; sslStartMode = 3; sslEnabled = false; timeout = 60; messageType = 0;
		}

		public void Dispose() { Close(false); }

		// ---- sending ----
		private void Send(string text) {
			Stream s = stream;
			if (s == null) throw new NativeException(ErrorNotConnected, "Not connected.");
			if (listener != null) listener.FirePITrail(1, text);
			byte[] b = Encoding.UTF8.GetBytes(text);
			try { lock (s) { s.Write(b, 0, b.Length); s.Flush(); } }
			catch (IOException e) { throw new NativeException(e, ErrorNotConnected, "Connection lost: " + e.Message); }
		}

		private string NextId() { return "ipw" + Interlocked.Increment(ref idCounter); }

		private void RequireSession() { if (!connected) throw new NativeException(ErrorNotConnected, "Not connected."); }

		// Sends an iq and waits for its result; an error reply fails with the error's condition.
		private XmlEngine Iq(string type, string to, string body) {
			string id = NextId();
			lock (SyncRoot) replies[id] = null;
			Send("<iq type=\"" + type + "\" id=\"" + id + "\"" + (to.Length > 0 ? " to=\"" + Escape(to) + "\"" : "") + ">" + body + "</iq>");
			XmlEngine reply = Wait(delegate { return replies[id] != null; }, delegate { XmlEngine x = (XmlEngine)replies[id]; replies.Remove(id); return x; });
			if (reply.GetAttr("type") == "error") {
				string condition = "";
				if (reply.HasXPath("/iq/error/[1]")) { reply.SetXPath("/iq/error/[1]"); condition = reply.GetXElement(); }
				throw new NativeException(ErrorIq, "The server returned an error: " + condition + ".");
			}
			return reply;
		}

		private XmlEngine NextControl() {
			return Wait(delegate { return control.Count > 0; }, delegate { return control.Dequeue(); });
		}

		private delegate bool Ready();
		private delegate XmlEngine Take();
		private XmlEngine Wait(Ready ready, Take take) {
			long deadline = Environment.TickCount + (long)timeout * 1000;
			lock (SyncRoot) {
				while (!ready()) {
					if (readError != null) { NativeException e = readError; readError = null; throw e; }
					if (!connected) throw new NativeException(ErrorNotConnected, "Connection closed by the server.");
					if (interrupted) { interrupted = false; throw new NativeException(InterruptedErrorCode, "Interrupted."); }
					if (timeout > 0 && Environment.TickCount - deadline > 0) throw new NativeException(ErrorTimeout, "Timeout while waiting for the server.");
					Monitor.Wait(SyncRoot, 50);
				}
				return take();
			}
		}

		public void SendCommand(string command) { RequireSession(); Send(command); }

		public string SendMessage(string jid) {
			RequireSession();
			string id = NextId();
			string[] types = { "normal", "chat", "groupchat", "headline", "error" };
			StringBuilder sb = new StringBuilder("<message to=\"" + Escape(jid) + "\" id=\"" + id + "\" type=\"" + types[messageType < 0 || messageType > 4 ? 0 : messageType] + "\">");
			if (messageSubject.Length > 0) sb.Append("<subject>").Append(Escape(messageSubject)).Append("</subject>");
			if (messageText.Length > 0) sb.Append("<body>").Append(Escape(messageText)).Append("</body>");
			if (messageHtml.Length > 0) sb.Append("<html xmlns=\"http://jabber.org/protocol/xhtml-im\"><body xmlns=\"http://www.w3.org/1999/xhtml\">").Append(messageHtml).Append("</body></html>");
			if (messageThread.Length > 0) sb.Append("<thread>").Append(Escape(messageThread)).Append("</thread>");
			sb.Append(messageOther).Append("</message>");
			Send(sb.ToString());
			return id;
		}

		// 0 offline (unavailable), 1 chat, 2 away, 3 xa, 4 dnd.
		public void ChangePresence(int code, string statusText) {
			RequireSession();
			string[] show = { "", "chat", "away", "xa", "dnd" };
			if (code < 0 || code > 4) throw new NativeException(202, "Invalid presence code.");
			string body = (code > 0 && code != 1 ? "<show>" + show[code] + "</show>" : "") + (string.IsNullOrEmpty(statusText) ? "" : "<status>" + Escape(statusText) + "</status>");
			Send(code == 0 ? "<presence type=\"unavailable\">" + body + "</presence>" : "<presence>" + body + "</presence>");
			presence = code;
			status = statusText ?? "";
		}

		public void SubscribeTo(string jid) { RequireSession(); Send("<presence to=\"" + Escape(jid) + "\" type=\"subscribe\"/>"); }
		public void UnsubscribeTo(string jid) { RequireSession(); Send("<presence to=\"" + Escape(jid) + "\" type=\"unsubscribe\"/>"); }
		public void Cancel(string jid) { RequireSession(); Send("<presence to=\"" + Escape(jid) + "\" type=\"unsubscribed\"/>"); }
		public void ProbePresence(string jid) { RequireSession(); Send("<presence to=\"" + Escape(jid) + "\" type=\"probe\"/>"); }

		// ---- roster ----
		public void RetrieveRoster() {
			RequireSession();
			XmlEngine reply = Iq("get", "", "<query xmlns=\"jabber:iq:roster\"/>");
			lock (SyncRoot) buddies.Clear();
			ApplyRoster(reply);
			if (listener != null) listener.FireSync();
			ThrowEventError();
		}

		// Adds the buddy with its groups (comma separated) and asks for a subscription.
		public void Add(string jid, string name, string groups) {
			RequireSession();
			StringBuilder g = new StringBuilder();
			foreach (string group in (groups ?? "").Split(new char[] { ',', '\n' }, StringSplitOptions.RemoveEmptyEntries)) g.Append("<group>").Append(Escape(group.Trim())).Append("</group>");
			Iq("set", "", "<query xmlns=\"jabber:iq:roster\"><item jid=\"" + Escape(jid) + "\"" + (string.IsNullOrEmpty(name) ? "" : " name=\"" + Escape(name) + "\"") + ">" + g + "</item></query>");
			SubscribeTo(jid);
		}

		// With a group, removes the buddy from that group only; else removes it from the roster.
		public void Remove(string jid, string name, string group) {
			RequireSession();
			BuddyRecord b = Find(jid);
			if (!string.IsNullOrEmpty(group) && b != null) {
				System.Collections.Generic.List<string> rest = new System.Collections.Generic.List<string>();
				foreach (string g in b.GetGroup().Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)) if (g != group) rest.Add(g);
				UpdateItem(jid, string.IsNullOrEmpty(name) ? b.GetNickName() : name, rest.ToArray());
			} else {
				Iq("set", "", "<query xmlns=\"jabber:iq:roster\"><item jid=\"" + Escape(jid) + "\" subscription=\"remove\"/></query>");
			}
		}

		public void UpdateBuddyGroup(int index, string group) {
			RequireSession();
			if (index < 0 || index >= buddies.Count) throw new NativeException(202, "Invalid buddy index.");
			BuddyRecord b = (BuddyRecord)buddies[index];
			UpdateItem(b.GetId(), b.GetNickName(), (group ?? "").Split(new char[] { ',', '\n' }, StringSplitOptions.RemoveEmptyEntries));
		}

		private void UpdateItem(string jid, string name, string[] groups) {
			StringBuilder g = new StringBuilder();
			foreach (string group in groups) g.Append("<group>").Append(Escape(group.Trim())).Append("</group>");
			Iq("set", "", "<query xmlns=\"jabber:iq:roster\"><item jid=\"" + Escape(jid) + "\"" + (string.IsNullOrEmpty(name) ? "" : " name=\"" + Escape(name) + "\"") + ">" + g + "</item></query>");
		}

		private BuddyRecord Find(string jid) {
			lock (SyncRoot) foreach (object o in buddies) if (((BuddyRecord)o).GetId() == jid) return (BuddyRecord)o;
			return null;
		}

		// Updates the buddies from a roster result or push, firing BuddyUpdate for each item.
		private void ApplyRoster(XmlEngine x) {
			if (!x.HasXPath("/iq/query")) return;
			x.SetXPath("/iq/query");
			foreach (object o in x.GetXChildren()) {
				ElementNode item = (ElementNode)o;
				string jid = Attribute(item, "jid");
				string sub = Attribute(item, "subscription");
				int index;
				lock (SyncRoot) {
					BuddyRecord b = Find(jid);
					if (sub == "remove") {
						if (b != null) buddies.Remove(b);
						continue;
					}
					if (b == null) { b = new BuddyRecord(jid); buddies.Add(b); }
					b.SetNickName(Attribute(item, "name"));
					StringBuilder groups = new StringBuilder();
					for (ElementNode c = item.GetFirstChild(); c != null; c = c.GetNextSibling())
						if (c.IsElement() && c.GetName() == "group") { if (groups.Length > 0) groups.Append('\n'); groups.Append(c.GetText()); }
					b.SetGroup(groups.ToString());
					b.SetSubscription(Array.IndexOf(new string[] { "none", "to", "from", "both", "remove" }, sub) < 0 ? 0 : Array.IndexOf(new string[] { "none", "to", "from", "both", "remove" }, sub));
					index = buddies.IndexOf(b);
				}
				if (listener != null) listener.FireBuddyUpdate(index);
			}
		}

		private static string Attribute(ElementNode node, string name) {
			foreach (object a in node.GetAttributes()) if (((NativeXmlAttribute)a).GetName() == name) return ((NativeXmlAttribute)a).GetValue();
			return "";
		}

		// ---- registration (XEP-0077) ----
		// Asks the server for its registration fields; UserInfo gets each field with its current value.
		public void QueryRegister(string server) {
			bool own = !connected;
			if (own) { if (!string.IsNullOrEmpty(server)) serverDomain = server; Open(); }
			try {
				XmlEngine reply = Iq("get", connected && !own ? server ?? "" : "", "<query xmlns=\"jabber:iq:register\"/>");
				lock (SyncRoot) {
					userInfo.Clear();
					if (reply.HasXPath("/iq/query")) {
						reply.SetXPath("/iq/query");
						foreach (object o in reply.GetXChildren()) userInfo[((ElementNode)o).GetName()] = new UserInfoField(((ElementNode)o).GetName(), ((ElementNode)o).GetText());
					}
				}
			} finally {
				if (own) Close(false);
			}
		}

		// Registers with the UserInfo fields (from QueryRegister and SetUserInputFieldName); username and
		// password default to User and Password.
		public void Register(string server) {
			bool own = !connected;
			if (own) { if (!string.IsNullOrEmpty(server)) serverDomain = server; Open(); }
			try {
				StringBuilder q = new StringBuilder("<query xmlns=\"jabber:iq:register\">");
				Hashtable fields = new Hashtable(userInfo);
				if (fields["username"] == null || ((UserInfoField)fields["username"]).GetValue().Length == 0) fields["username"] = new UserInfoField("username", user);
				if (fields["password"] == null || ((UserInfoField)fields["password"]).GetValue().Length == 0) fields["password"] = new UserInfoField("password", password);
				foreach (DictionaryEntry f in fields) {
					string name = (string)f.Key;
					if (name == "instructions" || name == "registered") continue;
					q.Append('<').Append(name).Append('>').Append(Escape(((UserInfoField)f.Value).GetValue())).Append("</").Append(name).Append('>');
				}
				Iq("set", connected && !own ? server ?? "" : "", q.Append("</query>").ToString());
			} finally {
				if (own) Close(false);
			}
		}

		public void Unregister() {
			RequireSession();
			Iq("set", "", "<query xmlns=\"jabber:iq:register\"><remove/></query>");
			Close(true);
		}

		public void ChangePassword(string newPassword) {
			RequireSession();
			Iq("set", "", "<query xmlns=\"jabber:iq:register\"><username>" + Escape(user) + "</username><password>" + Escape(newPassword) + "</password></query>");
			password = newPassword ?? "";
		}

		// ---- file transfer (XEP-0096 offer, XEP-0047 in-band bytestream) ----
		private const string NsSi = "http://jabber.org/protocol/si", NsIbb = "http://jabber.org/protocol/ibb";
		private const int BlockSize = 4096;
		private Asn1Support.ByteStream sendStream, receiveStream;
		private string sendName = "";
		// Incoming transfers by stream id: [target stream, file name, bytes so far, size].
		private Hashtable incoming = new Hashtable();

		// The next SendFile reads this stream (under fileName) instead of LocalFile.
		public void SetSendStream(Asn1Support.ByteStream input, string fileName) { sendStream = input; sendName = fileName ?? ""; }
		// Incoming files are written to this stream instead of LocalDirectory.
		public void SetReceiveStream(Asn1Support.ByteStream output) { receiveStream = output; }

		// Offers the file to the full JID and sends it in-band. Direction 0 is outgoing, 1 incoming.
		public void SendFile(string jid) {
			RequireSession();
			Stream source;
			string name;
			if (sendStream != null) { source = Asn1Support.ByteStream.ToStream(sendStream); name = sendName; }
			else {
				if (localFile.Length == 0) throw new NativeException(ErrorCannotOpenFile, "No LocalFile or send stream specified.");
				try { source = File.OpenRead(localFile); } catch (IOException e) { throw new NativeException(e, ErrorCannotOpenFile, e.Message); }
				name = Path.GetFileName(localFile);
			}
			try {
				byte[] data;
				using (MemoryStream m = new MemoryStream()) { source.CopyTo(m); data = m.ToArray(); }
				string sid = NextId(), node, domain, res;
				SplitJid(jid, out node, out domain, out res);
				bool[] accept = { true };
				string[] names = { name };
				if (listener != null) listener.FireStartTransfer(0, sid, node, domain, res, names, DateTime.Now.ToString(), data.Length, accept);
				if (!accept[0]) return;
				name = names[0];
				Iq("set", jid, "<si xmlns=\"" + NsSi + "\" id=\"" + sid + "\" profile=\"" + NsSi + "/profile/file-transfer\"><file xmlns=\"" + NsSi + "/profile/file-transfer\" name=\"" + Escape(name) + "\" size=\"" + data.Length + "\"/><feature xmlns=\"http://jabber.org/protocol/feature-neg\"><x xmlns=\"jabber:x:data\" type=\"form\"><field var=\"stream-method\" type=\"list-single\"><option><value>" + NsIbb + "</value></option></field></x></feature></si>");
				Iq("set", jid, "<open xmlns=\"" + NsIbb + "\" block-size=\"" + BlockSize + "\" sid=\"" + sid + "\" stanza=\"iq\"/>");
				bool success = true;
				for (int offset = 0, seq = 0; offset < data.Length; offset += BlockSize, seq++) {
					int n = Math.Min(BlockSize, data.Length - offset);
					byte[] block = new byte[n];
					Buffer.BlockCopy(data, offset, block, 0, n);
					Iq("set", jid, "<data xmlns=\"" + NsIbb + "\" seq=\"" + (seq & 0xFFFF) + "\" sid=\"" + sid + "\">" + Convert.ToBase64String(block) + "</data>");
					bool[] cancel = { false };
					if (listener != null) listener.FireTransfer(0, sid, name, offset + n, (int)((offset + n) * 100L / data.Length), block, cancel);
					if (cancel[0]) { success = false; break; }
				}
				Iq("set", jid, "<close xmlns=\"" + NsIbb + "\" sid=\"" + sid + "\"/>");
				if (listener != null) listener.FireEndTransfer(0, sid, name, success);
				ThrowEventError();
			} finally {
				if (sendStream == null) source.Close();
			}
		}

		// Answers an SI offer or an IBB open/data/close; false when the iq is not a transfer.
		private bool TransferIq(XmlEngine x, string id, string from) {
			string reply = "<iq type=\"result\" id=\"" + Escape(id) + "\" to=\"" + Escape(from) + "\"/>";
			if (x.HasXPath("/iq/si/file")) {
				x.SetXPath("/iq/si"); string sid = x.GetAttr("id");
				x.SetXPath("/iq/si/file"); string name = Path.GetFileName(x.GetAttr("name")); long size; long.TryParse(x.GetAttr("size"), out size);
				string node, domain, res;
				SplitJid(from, out node, out domain, out res);
				bool[] accept = { false };
				string[] names = { name };
				if (listener != null) listener.FireStartTransfer(1, sid, node, domain, res, names, x.GetAttr("date"), size, accept);
				if (!accept[0]) {
					Send("<iq type=\"error\" id=\"" + Escape(id) + "\" to=\"" + Escape(from) + "\"><error type=\"cancel\"><forbidden xmlns=\"urn:ietf:params:xml:ns:xmpp-stanzas\"/></error></iq>");
					return true;
				}
				Stream target = receiveStream != null ? Asn1Support.ByteStream.ToStream(receiveStream) : File.Create(Path.Combine(localDirectory.Length > 0 ? localDirectory : ".", names[0]));
				lock (SyncRoot) incoming[sid] = new object[] { target, names[0], 0L, size };
				Send("<iq type=\"result\" id=\"" + Escape(id) + "\" to=\"" + Escape(from) + "\"><si xmlns=\"" + NsSi + "\"><feature xmlns=\"http://jabber.org/protocol/feature-neg\"><x xmlns=\"jabber:x:data\" type=\"submit\"><field var=\"stream-method\"><value>" + NsIbb + "</value></field></x></feature></si></iq>");
				return true;
			}
			foreach (string step in new string[] { "open", "data", "close" }) {
				if (!x.HasXPath("/iq/" + step)) continue;
				x.SetXPath("/iq/" + step);
				object[] t;
				lock (SyncRoot) t = (object[])incoming[x.GetAttr("sid")];
				if (t == null) {
					Send("<iq type=\"error\" id=\"" + Escape(id) + "\" to=\"" + Escape(from) + "\"><error type=\"cancel\"><item-not-found xmlns=\"urn:ietf:params:xml:ns:xmpp-stanzas\"/></error></iq>");
					return true;
				}
				Stream target = (Stream)t[0];
				if (step == "data") {
					byte[] block = Convert.FromBase64String(x.GetXText());
					target.Write(block, 0, block.Length);
					t[2] = (long)t[2] + block.Length;
					bool[] cancel = { false };
					if (listener != null) listener.FireTransfer(1, x.GetAttr("sid"), (string)t[1], (long)t[2], (long)t[3] > 0 ? (int)((long)t[2] * 100 / (long)t[3]) : 0, block, cancel);
					if (cancel[0]) {
						// A cancelled transfer is closed toward the sender.
						lock (SyncRoot) incoming.Remove(x.GetAttr("sid"));
						if (receiveStream == null) target.Close();
						Send(reply);
						Send("<iq type=\"set\" id=\"" + NextId() + "\" to=\"" + Escape(from) + "\"><close xmlns=\"" + NsIbb + "\" sid=\"" + Escape(x.GetAttr("sid")) + "\"/></iq>");
						if (listener != null) listener.FireEndTransfer(1, x.GetAttr("sid"), (string)t[1], false);
						return true;
					}
				} else if (step == "close") {
					lock (SyncRoot) incoming.Remove(x.GetAttr("sid"));
					if (receiveStream == null) target.Close(); else target.Flush();
					if (listener != null) listener.FireEndTransfer(1, x.GetAttr("sid"), (string)t[1], true);
				}
				Send(reply);
				return true;
			}
			return false;
		}

		// ---- receiving ----
		private void ReadLoop() {
			Thread self = Thread.CurrentThread;
			byte[] buffer = new byte[8192];
			Decoder decoder = Encoding.UTF8.GetDecoder();
			char[] chars = new char[8192];
			try {
				while (reader == self) {
					Stream s = stream;
					if (s == null) break;
					int n;
					if (!(s is SslStream) && socket != null && !socket.Client.Poll(100000, SelectMode.SelectRead)) continue;
					if (reader != self) break;
					n = s.Read(buffer, 0, buffer.Length);
					if (n <= 0) { Closed(); break; }
					int c = decoder.GetChars(buffer, 0, n, chars, 0);
					inText.Append(chars, 0, c);
					string stanza;
					while ((stanza = NextStanza()) != null) Dispatch(stanza);
				}
			} catch (Exception e) {
				if (reader == self && connected) {
					readError = e as NativeException ?? new NativeException(e, ErrorNotConnected, "Connection lost: " + e.Message);
					Closed();
				}
			}
		}

		private void Closed() {
			if (!connected) return;
			connected = false;
			lock (SyncRoot) Monitor.PulseAll(SyncRoot);
			if (setupDone && listener != null) listener.FireDisconnected(0, "Connection closed by the server.");
		}

		// Takes the next complete top-level element from the input; the stream header is skipped and
		// the stream's end closes the session.
		private string NextStanza() {
			int depth = 0, start = -1, i = 0;
			string text = inText.ToString();
			while (i < text.Length) {
				int lt = text.IndexOf('<', i);
				if (lt < 0) break;
				if (start < 0) start = lt;
				if (string.CompareOrdinal(text, lt, "<?", 0, 2) == 0) {
					int e = text.IndexOf("?>", lt, StringComparison.Ordinal);
					if (e < 0) return null;
					if (depth == 0) { inText.Remove(0, e + 2); return NextStanza(); }
					i = e + 2; continue;
				}
				if (string.CompareOrdinal(text, lt, "<!--", 0, 4) == 0 || string.CompareOrdinal(text, lt, "<![CDATA[", 0, 9) == 0) {
					string end = text[lt + 2] == '-' ? "-->" : "]]>";
					int e = text.IndexOf(end, lt, StringComparison.Ordinal);
					if (e < 0) return null;
					i = e + end.Length; continue;
				}
				int gt = lt + 1;
				char quote = '\0';
				for (; gt < text.Length; gt++) {
					char ch = text[gt];
					if (quote != '\0') { if (ch == quote) quote = '\0'; }
					else if (ch == '"' || ch == '\'') quote = ch;
					else if (ch == '>') break;
				}
				if (gt >= text.Length) return null;
				string tag = text.Substring(lt, gt - lt + 1);
				if (tag.StartsWith("<stream:stream", StringComparison.Ordinal) && depth == 0) { inText.Remove(0, gt + 1); return NextStanza(); }
				if (tag.StartsWith("</stream:stream", StringComparison.Ordinal) && depth == 0) { inText.Remove(0, gt + 1); Closed(); return null; }
				if (tag.StartsWith("</", StringComparison.Ordinal)) depth--;
				else if (!tag.EndsWith("/>", StringComparison.Ordinal)) depth++;
				i = gt + 1;
				if (depth == 0) {
					string stanza = text.Substring(start, i - start);
					inText.Remove(0, i);
					return stanza;
				}
			}
			return null;
		}

		private void Dispatch(string stanza) {
			if (listener != null) listener.FirePITrail(0, stanza);
			XmlEngine x = new XmlEngine(null, null);
			x.SetInputData(stanza);
			try { x.Parse(); } catch (NativeException e) { if (listener != null) listener.FireError(e.GetCode(), "Invalid stanza: " + e.Message); return; }
			x.SetXPath("/");
			string name = x.GetXElement();
			string local = name.Substring(name.IndexOf(':') + 1);
			if (local == "iq") {
				string id = x.GetAttr("id"), type = x.GetAttr("type");
				lock (SyncRoot) {
					if ((type == "result" || type == "error") && replies.ContainsKey(id)) { replies[id] = x; Monitor.PulseAll(SyncRoot); return; }
				}
				if (type == "set" && x.HasXPath("/iq/query") && Namespace(x, "/iq/query") == "jabber:iq:roster") {
					ApplyRoster(x);
					Send("<iq type=\"result\" id=\"" + Escape(id) + "\"/>");
					return;
				}
				if (type == "set" && setupDone && TransferIq(x, id, x.GetAttr("from"))) return;
				bool[] ignore = { false };
				if (listener != null) listener.FireIQ(stanza, id, x.GetAttr("from"), type, ignore);
				// A request nobody handled gets the service-unavailable error it is owed.
				if (!ignore[0] && (type == "get" || type == "set") && setupDone)
					Send("<iq type=\"error\" id=\"" + Escape(id) + "\"" + (x.GetAttr("from").Length > 0 ? " to=\"" + Escape(x.GetAttr("from")) + "\"" : "") + "><error type=\"cancel\"><service-unavailable xmlns=\"urn:ietf:params:xml:ns:xmpp-stanzas\"/></error></iq>");
				return;
			}
			if (local == "message" && setupDone) { MessageIn(x); return; }
			if (local == "presence" && setupDone) { PresenceIn(x); return; }
			lock (SyncRoot) { control.Enqueue(x); Monitor.PulseAll(SyncRoot); }
		}

		private static string Namespace(XmlEngine x, string path) {
			x.SetXPath(path);
			foreach (object o in x.GetCurrentNode().GetNamespaces()) {
				NamespaceDeclaration ns = (NamespaceDeclaration)o;
				if (ns.GetPrefix().Length == 0) return ns.GetNamespaceUri();
			}
			return "";
		}

		private static void SplitJid(string jid, out string node, out string domain, out string res) {
			int slash = jid.IndexOf('/');
			res = slash >= 0 ? jid.Substring(slash + 1) : "";
			string bare = slash >= 0 ? jid.Substring(0, slash) : jid;
			int at = bare.IndexOf('@');
			node = at >= 0 ? bare.Substring(0, at) : "";
			domain = at >= 0 ? bare.Substring(at + 1) : bare;
		}

		private void MessageIn(XmlEngine x) {
			string from = x.GetAttr("from"), node, domain, res;
			SplitJid(from, out node, out domain, out res);
			int type = Array.IndexOf(new string[] { "normal", "chat", "groupchat", "headline", "error" }, x.GetAttr("type"));
			string html = "";
			if (x.HasXPath("/message/html/body")) { x.SetXPath("/message/html/body"); html = x.GetNodeBodyText(); }
			StringBuilder other = new StringBuilder();
			x.SetXPath("/message");
			foreach (object o in x.GetXChildren()) {
				ElementNode c = (ElementNode)o;
				string n = c.GetName();
				if (n != "subject" && n != "body" && n != "thread" && n != "html") { x.SetXPath("/message/" + n); other.Append(x.GetNodeStartText()); }
			}
			if (listener != null) listener.FireMessageIn(x.GetAttr("id"), node, domain, res, type < 0 ? 0 : type, Text(x, "/message/subject"), Text(x, "/message/thread"), Text(x, "/message/body"), html, other.ToString());
		}

		private void PresenceIn(XmlEngine x) {
			string from = x.GetAttr("from"), type = x.GetAttr("type"), node, domain, res;
			SplitJid(from, out node, out domain, out res);
			if (type == "subscribe") {
				bool[] accept = { false };
				if (listener != null) listener.FireSubscriptionRequest(node, domain, accept);
				string bare = node.Length > 0 ? node + "@" + domain : domain;
				Send("<presence to=\"" + Escape(bare) + "\" type=\"" + (accept[0] ? "subscribed" : "unsubscribed") + "\"/>");
				return;
			}
			if (type.Length > 0 && type != "unavailable") return;
			int availability = 0;
			if (type != "unavailable") {
				string show = Text(x, "/presence/show");
				availability = show == "away" ? 2 : show == "xa" ? 3 : show == "dnd" ? 4 : 1;
			}
			if (listener != null) listener.FirePresence(node, domain, res, availability, Text(x, "/presence/status"));
		}

		private static string Text(XmlEngine x, string path) {
			if (!x.HasXPath(path)) return "";
			x.SetXPath(path);
			return x.GetXText();
		}

		private static string Escape(string s) {
			return (s ?? "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
		}
	}
}
