using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace FtpClient {
	/// <summary>
	/// Base of the line-protocol engines (POP, SMTP, …): one TCP connection (TLS on request), a
	/// command/reply exchange (SendLine waits for one reply line into lastReply), and a receive
	/// loop (DoEvents) that hands every received line to OnDataLine.
	/// </summary>
	internal abstract partial class ConnectionBase : ISyncRootProvider, ITimeoutControl {
		protected internal object syncRoot;
		protected internal string lastReply = "";
		internal TransferChannel[] channels = { new TransferChannel(), new TransferChannel() };
		protected internal string localFile = "";
		protected internal Stream localStream;
		protected internal int defaultPort;
		protected internal int protocolType;
		protected internal bool tlsRequested;
		protected internal int authMechanism;
		protected internal SocketState socket = new SocketState();
		protected internal TextEncodingState TextEncoding = new TextEncodingState();

		private object owner;
		private string remoteHost = "";
		private int remotePort;
		private byte[] eol = ISyncRootProvider.EmptyBytes;
		private int sslStartMode = 3;
		private int securityOption;
		private int timeout = 60;
		private bool blocking, keepAlive;
		protected internal bool replyPending;
		private bool ownsLocalStream;
		private string servicePrincipal = "";
		private string productCode = "", buildNumber = "", localHost = "";
		private int sslProvider;
		private FirewallSettings firewall;
		private CertificateHandle sslAcceptServerCert, sslCert, sslServerCert;
		protected internal string attachedFile = "";

		protected ConnectionBase(object owner, object context) {
			syncRoot = context ?? new object();
			SetOwner(owner);
			InitializeProtocol();
		}

		public override object GetSyncRoot() {
			return syncRoot;
		}

		public void setSyncRoot(object value) {
			syncRoot = value;
		}

		/// <summary>Connections here are direct, so there is no proxy tunnel to report.</summary>
		public override ProxyConnection Proxy {
			get { return null; }
		}

		public override void ResetProxy() {
		}

		public virtual void SetOwner(object owner) {
			this.owner = owner;
		}

		internal virtual void InitializeProtocol() {
			InitializeState();
		}

		internal virtual void PrepareAction() {
			lastReply = "";
		}

		public virtual void SetSecurityOption(int option) {
			securityOption = option;
		}

		protected internal virtual string Config(SettingAccessor setting) {
			if (setting.Is("Timeout")) {
				if (setting.IsGet()) return timeout.ToString();
				timeout = setting.GetInt();
				return "";
			}
			if (setting.Is("charset") || setting.Is("encoding")) {
				if (setting.IsGet()) return TextEncoding.GetCharset();
				TextEncoding.SetCharset(setting.GetRawValue());
				return "";
			}
			if (setting.Is("KerberosSPN")) {
				if (setting.IsGet()) return servicePrincipal;
				servicePrincipal = setting.GetString();
				return "";
			}
			throw new EngineException2(10000, "Unknown configuration setting: " + setting.GetName() + ".");
		}

		public string GetRemoteHost() { return remoteHost; }
		public void SetRemoteHost(string value) { remoteHost = value ?? ""; }
		public int GetRemotePort() { return remotePort; }
		public void SetRemotePort(int value) { remotePort = value; }
		public byte[] GetEol() { return eol; }
		public void SetEol(byte[] value) { eol = value; }
		public int GetSslStartMode() { return sslStartMode; }
		public int GetSSLStartMode() { return sslStartMode; }
		public void SetSSLStartMode(int value) { sslStartMode = value; }
		public int GetSSLProvider() { return sslProvider; }
		public void SetSSLProvider(int value) { sslProvider = value; }
		public CertificateHandle GetSSLAcceptServerCert() { return sslAcceptServerCert; }
		public void SetSSLAcceptServerCert(CertificateHandle value) { sslAcceptServerCert = value; }
		public CertificateHandle GetSSLCert() { return sslCert; }
		public void SetSSLCert(CertificateHandle value) { sslCert = value; }
		public CertificateHandle GetSSLServerCert() { return sslServerCert; }
		public FirewallSettings GetFirewall() { return firewall; }
		public void SetFirewall(FirewallSettings value) { firewall = value; }
		public void SetProductCode(string value) { productCode = value ?? ""; }
		public void SetBuildNumber(string value) { buildNumber = value ?? ""; }
		public int GetAuthMechanism() { return authMechanism; }
		public virtual void SetAuthMechanism(int value) { authMechanism = value; }
		public string GetLocalFile() { return localFile; }
		public void SetLocalFile(string value) { localFile = value ?? ""; }
		public virtual string GetLocalHost() { return localHost; }
		public virtual void SetLocalHost(string value) { localHost = value ?? ""; }
		public string GetLastReply() { return lastReply; }
		public void SetSyncRoot(object value) { syncRoot = value; }

		/// <summary>An error of an event handler; it is raised when the event's caller resumes.</summary>
		public void SetEventError(EngineException2 value) { v = value; }

		public virtual void SetConnected(bool value) {
			if (value) Connect(); else Disconnect();
		}

		public string Config(string configurationString) {
			return GetOrSetSetting(new SettingAccessor(configurationString));
		}

		/// <summary>A date header's value in local time ("" when it cannot be read).</summary>
		public string LocalizeDate(string value) {
			DateTime date;
			string text = System.Text.RegularExpressions.Regex.Replace(value ?? "", "\\s*\\([^)]*\\)\\s*$", "");
			if (!DateTime.TryParse(text, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out date)) return "";
			return date.ToString("ddd, dd MMM yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
		}

		public void Dispose() {
			Abort();
			CloseLocalFile();
		}
		public int GetTimeout() { return timeout; }
		public virtual int getTimeout() { return GetTimeout(); }
		public virtual void doEvents() { DoEvents(); }
		public virtual void SetTimeout(int value) { timeout = value; }
		public void SetBlocking(bool value) { blocking = value; }
		public bool GetKeepAlive() { return keepAlive; }
		public void SetKeepAlive(bool value) { keepAlive = value; }
		public string GetServicePrincipal() { return servicePrincipal; }
		public string getAttachedFile() { return attachedFile; }

		public virtual bool IsConnected() {
			return socket.Client != null && socket.Client.Connected;
		}

		// Events of the connection; the engines override the ones their component raises.
		public virtual void OnConnectionStatus(string eventName, int statusCode, string description, string extra) { xU(eventName, statusCode, description, extra); }
		public virtual void OnConnected(int statusCode, string description) { }
		public virtual void OnDisconnected(int statusCode, string description) { }
		public virtual void FireStartTransfer(int direction) { pp(direction); }
		public virtual void FireTransfer(int direction, long bytesTransferred, byte[] text) { }
		public virtual void FireEndTransfer(int direction) { pm(direction); }
		public virtual void FireError(int errorCode, string description) { }
		public virtual void FirePITrail(int direction, string message) { JW(direction, message); }

		/// <summary>A line received while no data transfer runs is the reply a command waits for.</summary>
		public virtual void OnDataLine(byte[] line, bool eol) {
			ProcessIncoming(line, eol);
		}

		public virtual void Connect() {
			OpenConnection();
		}

		public virtual void Disconnect() {
			CloseConnection(false);
		}

		public virtual void Reset() {
			Abort();
			lastReply = "";
		}

		public virtual void Interrupt() {
			Abort();
		}

		/// <summary>An error met outside the caller's call path is reported through the Error event.</summary>
		public void HandleError(EngineException2 ex) {
			OnError(ex.getCode(), ex.getMessage());
		}

		public void LogError(EngineException2 ex) {
			OnConnectionStatus("Error", ex.getCode(), ex.getMessage(), "");
		}

		public void OpenConnection() {
			if (remoteHost.Length == 0) throw new EngineException2(10000, "No remote host given.");
			int port = remotePort != 0 ? remotePort : defaultPort;
			int localPort = GetLocalPort();
			TcpClient client = localHost.Length > 0 || localPort != 0 ? new TcpClient(new System.Net.IPEndPoint(localHost.Length > 0 ? System.Net.IPAddress.Parse(localHost) : System.Net.IPAddress.Any, localPort)) : new TcpClient();
			try {
				IAsyncResult pending = client.BeginConnect(remoteHost, port, null, null);
				if (!pending.AsyncWaitHandle.WaitOne(timeout == 0 ? -1 : timeout * 1000)) {
					client.Close();
					throw new EngineException2(10060, "Timeout while connecting to " + remoteHost + ":" + port + ".");
				}
				client.EndConnect(pending);
			} catch (SocketException ex) {
				client.Close();
				OnConnected(ex.ErrorCode, ex.Message);
				throw new EngineException2(ex);
			}
			if (keepAlive) client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
			socket.Attach(client, timeout);
			OnConnectionStatus("Connected", 0, "", "");
			OnConnected(0, "");
		}

		/// <summary>
		/// TLS on the connection as its client: the server's certificate is kept (qP), accepted when
		/// its chain is valid or it is the one to accept (SSLAcceptServerCert), and the
		/// SSLServerAuthentication hook may change that; a certificate set (SSLCert) is offered.
		/// </summary>
		public void StartSslHandshake() {
			SslStream ssl = new SslStream(socket.Stream, false, (sender, certificate, chain, errors) => {
				X509Certificate2 cert = new X509Certificate2(certificate);
				sslServerCert = new CertificateHandle(cert);
				bool[] accept = { errors == SslPolicyErrors.None || (sslAcceptServerCert != null && sslAcceptServerCert.Value.Equals(certificate)) };
				OnSSLServerAuthentication(cert.RawData, cert.Subject, cert.Issuer, errors == SslPolicyErrors.None ? "OK" : errors.ToString(), accept);
				return accept[0];
			});
			try {
				X509CertificateCollection clientCerts = sslCert == null ? null : new X509CertificateCollection(new X509Certificate[] { sslCert.Value });
				ssl.AuthenticateAsClient(remoteHost, clientCerts, System.Security.Authentication.SslProtocols.Tls12, false);
			} catch (Exception ex) {
				throw new EngineException2(ex, 270, "SSL handshake failed: " + ex.Message);
			}
			socket.Stream = ssl;
			FireSSLStatus("SSL handshake complete: " + ssl.SslProtocol + ", " + ssl.CipherAlgorithm + " " + ssl.CipherStrength + " bits.");
		}

		/// <summary>
		/// TLS on an accepted connection as its server, with the certificate given (it needs its
		/// private key); when askClient, a client certificate is asked for and judged by the
		/// SSLClientAuthentication hook (accepted when its chain is valid, unless the hook says no).
		/// </summary>
		public void StartSslServerHandshake(CertificateHandle certificate, bool askClient) {
			N(certificate, 0);
			SslStream ssl = new SslStream(socket.Stream, false, (sender, certificate2, chain, errors) => {
				if (!askClient) return true;
				if (certificate2 == null) return false;
				X509Certificate2 cert = new X509Certificate2(certificate2);
				bool[] accept = { errors == SslPolicyErrors.None };
				OnSSLClientAuthentication(cert.RawData, cert.Subject, cert.Issuer, errors == SslPolicyErrors.None ? "OK" : errors.ToString(), accept);
				return accept[0];
			});
			try {
				ssl.AuthenticateAsServer(certificate.Value, askClient, System.Security.Authentication.SslProtocols.Tls12, false);
			} catch (Exception ex) {
				throw new EngineException2(ex, 270, "SSL handshake failed: " + ex.Message);
			}
			socket.Stream = ssl;
			FireSSLStatus("SSL handshake complete: " + ssl.SslProtocol + ", " + ssl.CipherAlgorithm + " " + ssl.CipherStrength + " bits.");
		}

		/// <summary>The client's certificate during a server's TLS handshake: accept[0] says whether it is taken.</summary>
		public virtual void OnSSLClientAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { }

		/// <summary>The server's certificate during the TLS handshake: accept[0] says whether it is taken.</summary>
		public virtual void OnSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) { }

		public void CloseConnection(bool notify) {
			bool wasConnected;
			// One caller only (the user's or the connection's event thread) reports the close.
			lock (socket) {
				wasConnected = socket.Client != null;
				socket.Close();
			}
			if (wasConnected) {
				OnConnectionStatus("Disconnected", 0, "", "");
				OnDisconnected(0, "");
			}
		}

		public void SendProxyDisconnect(bool graceful, bool notify) {
			CloseConnection(notify);
		}

		public virtual void Abort() {
			socket.Close();
			replyPending = false;
		}

		/// <summary>Sends the command (when given) and waits for one reply line.</summary>
		public void SendLine(string command, string lineEnd) {
			if (!IsConnected()) throw new EngineException2(107, "Not connected.");
			if (command != null) {
				byte[] data = ByteArrayHelper.ToBytes(command + lineEnd);
				try {
					socket.Stream.Write(data, 0, data.Length);
				} catch (IOException ex) {
					throw new EngineException2(ex, 172, "Error communicating with server.");
				}
			}
			lock (syncRoot) {
				replyPending = true;
				while (replyPending) DoEvents();
			}
		}

		public void ProcessEvents() { DoEvents(); }

		/// <summary>
		/// Reads what the server sends (waiting up to the timeout) and hands each complete line to
		/// OnDataLine without its line end.
		/// </summary>
		public virtual void DoEvents() {
			byte[] line;
			long deadline = DateFormatter2.sk() + (timeout == 0 ? int.MaxValue : timeout * 1000L);
			while ((line = socket.TakeLine(eol)) == null) {
				int read;
				try {
					// Waiting lets go of the lock now and then (WaitForResponse), so that another
					// thread's events (an FTP data connection's) can reach the engine meanwhile.
					if (!socket.Client.Client.Poll(20000, SelectMode.SelectRead)) {
						WaitForResponse(0);
						if (DateFormatter2.sk() > deadline) throw new EngineException2(301, "Timeout.");
						continue;
					}
					read = socket.Fill();
				} catch (IOException ex) {
					throw new EngineException2(ex, 172, "Error communicating with server.");
				}
				if (read == 0) {
					CloseConnection(false);
					throw new EngineException2(172, "Connection closed by the server.");
				}
			}
			JE(line, eol.Length > 0);
			if (v != null) {
				EngineException2 error = v;
				v = null;
				throw error;
			}
		}

		public void ActionDone() {
			ThreadWaiter2.NotifyAll(syncRoot);
		}

		public void AttachStream(MessageStream stream) {
			localStream = stream;
			ownsLocalStream = false;
		}

		/// <summary>Opens localFile for writing (mode 0 overwrites, any other appends).</summary>
		public void OpenLocalFile(int mode) {
			try {
				localStream = new FileStream(localFile, mode == 0 ? FileMode.Create : FileMode.Append, FileAccess.Write);
				ownsLocalStream = true;
			} catch (Exception ex) {
				throw new EngineException2(ex, 118, "Cannot open local file: " + ex.Message);
			}
		}

		public void WriteLocalFile(byte[] data, byte[] lineEnd) {
			if (localStream == null) return;
			try {
				localStream.Write(data, 0, data.Length);
				localStream.Write(lineEnd, 0, lineEnd.Length);
			} catch (Exception ex) {
				throw new EngineException2(ex, 119, "Cannot write local file: " + ex.Message);
			}
		}

		public void CloseLocalFile() {
			if (localStream == null) return;
			if (ownsLocalStream) {
				localStream.Close();
				localStream = null;
			} else {
				localStream.Flush();
			}
		}

		/// <summary>CRAM-MD5: base64 of "user hex(HMAC-MD5(password, challenge))".</summary>
		public byte[] ComputeCramMd5Response(byte[] challenge, string user, string password) {
			byte[] decoded = Convert.FromBase64String(ByteArrayHelper.ToText(challenge));
			byte[] digest;
			using (HMACMD5 hmac = new HMACMD5(Encoding.UTF8.GetBytes(password))) digest = hmac.ComputeHash(decoded);
			string reply = user + " " + ByteArrayHelper.ToText(AuthSession.Encode(8, digest));
			return AuthSession.Encode(1, Encoding.UTF8.GetBytes(reply));
		}

		/// <summary>NTLM and Kerberos need the Windows security packages, which this engine has not.</summary>
		public string GetSaslToken(string mechanism, string user, string password, string target, string challenge) {
			throw new EngineException2(10000, mechanism + " authentication is not available.");
		}

		public string GetKerberosResponse(string challenge, string user) {
			throw new EngineException2(10000, "Kerberos authentication is not available.");
		}
	}

	/// <summary>Byte counts of one direction of a transfer (0 out, 1 in).</summary>
	internal sealed class TransferChannel {
		public long BytesRemaining;
		private long total;

		public long m { get { return BytesRemaining; } set { BytesRemaining = value; } }

		public int P(long transferred) {
			return PercentDone(transferred);
		}

		public int PercentDone(long transferred) {
			if (BytesRemaining > total) total = BytesRemaining + transferred;
			if (total <= 0) return 0;
			return (int) Math.Min(100, transferred * 100 / total);
		}
	}

	/// <summary>The connection's socket, its stream and what was received but not yet used.</summary>
	internal sealed partial class SocketState {
		public TcpClient Client;
		public Stream Stream;
		private MemoryStream pending = new MemoryStream();
		private byte[] buffer = new byte[8192];

		public void Attach(TcpClient client, int timeoutSeconds) {
			Client = client;
			Stream = client.GetStream();
			Stream.ReadTimeout = timeoutSeconds == 0 ? -1 : timeoutSeconds * 1000;
			pending.SetLength(0);
		}

		public bool DataAvailable() {
			return pending.Length > 0 || (Client != null && Client.Available > 0);
		}

		public int Fill() {
			int read = Stream.Read(buffer, 0, buffer.Length);
			if (read > 0) {
				pending.Seek(0, SeekOrigin.End);
				pending.Write(buffer, 0, read);
			}
			return read;
		}

		/// <summary>The first complete line of what was received, or null.</summary>
		public byte[] TakeLine(byte[] eol) {
			byte[] data = pending.ToArray();
			if (eol.Length == 0) {
				if (data.Length == 0) return null;
				pending.SetLength(0);
				return data;
			}
			for (int i = 0; i + eol.Length <= data.Length; i++) {
				bool match = true;
				for (int j = 0; j < eol.Length && match; j++) match = data[i + j] == eol[j];
				if (!match) continue;
				byte[] line = new byte[i];
				Array.Copy(data, line, i);
				pending.SetLength(0);
				pending.Write(data, i + eol.Length, data.Length - i - eol.Length);
				return line;
			}
			return null;
		}

		// The same under the names the engines call them: the local address to bind (El), a busy
		// flag (kO), and a byte count still expected (kU/Ip).
		private int expected;
		public string LocalAddress = "";
		public bool Busy;
		public void El(string host) { LocalAddress = host; }
		// The received bytes not yet used: their count, a copy, and removing them.
		public int T() { return (int) pending.Length; }
		public byte[] X(int offset, int count) { return ByteArrayHelper.substring(pending.ToArray(), offset, count); }
		public void N(int offset, int count) {
			byte[] data = pending.ToArray();
			pending.SetLength(0);
			pending.Write(data, 0, offset);
			pending.Write(data, offset + count, data.Length - offset - count);
		}
		public void kO(bool value) { Busy = value; }
		public void kU(int count) { expected = count; }
		public int Ip() { return expected; }

		public void Close() {
			if (Stream != null) Stream.Close();
			if (Client != null) Client.Close();
			Stream = null;
			Client = null;
			pending.SetLength(0);
		}
	}
}
