using System;
using System.IO;
using System.Threading;

namespace FtpClient {
	/// <summary>
	/// The members of ConnectionBase under the names each engine calls them by (every engine was
	/// written against its own renaming of the same base), and the few helpers only those names need.
	/// </summary>
	internal abstract partial class ConnectionBase {
		// Config: Config(string) goes down GetOrSetSetting (ImapSession), ProcessSetting (SmtpMailer),
		// ApplyOption (FtpSession), ReadOption (LdapSession, SocketServer) to Config(SettingAccessor) (Pop3Session2), each
		// engine overriding the one it knows.
		protected internal virtual string GetOrSetSetting(SettingAccessor setting) { return ProcessSetting(setting); }
		protected internal virtual string ReadOption(SettingAccessor setting) { return Config(setting); }

		// ImapSession
		public virtual void xU(string eventName, int statusCode, string description, string extra) { }
		public virtual void pp(int direction) { }
		public virtual void pm(int direction) { }
		public virtual void JW(int direction, string message) { }
		public virtual void JE(byte[] data, bool eol) { OnDataLine(data, eol); }
		public virtual void pJ(object owner) { SetEventSink(owner); }
		public virtual void DoReset() { Reinitialize(); }
		public virtual void DoDisconnect() { Disconnect(); }
		public virtual void OnConnected() { Connect(); }
		public virtual void mW(int mechanism) { SetAuthMechanism(mechanism); }
		/// <summary>The character set mode of the trail (0 default, 1 ISO-2022-JP).</summary>
		public virtual void mG(int mode) { trailCharsetMode = mode; }
		/// <summary>The last status code a reply gave (0 when the engine keeps none).</summary>
		protected internal virtual int nf() { return statusCode; }
		public void nf(int code) { statusCode = code; }
		public virtual void OnStatusCode(int code) { }
		private int trailCharsetMode, statusCode;
		public void EU(string value) { SetProductName(value); }
		public int NT() { return Nj() == 0 ? 8192 : Nj(); }
		/// <summary>
		/// SetAcceptsData(true): received data is for the engine itself, not replies: it stays in the receive
		/// buffer (lba) for the engine to take, or, on a connection whose events run on their own
		/// thread (XT), goes to OnDataReceived. SetAcceptsData(false): back to replies / no data events.
		/// </summary>
		public void SetAcceptsData(bool hold) { holding = hold; }
		internal SocketState lba { get { return socket; } }
		/// <summary>Sends text, or bytes, as they are.</summary>
		public void i(string text) { u(ByteArrayHelper.ToBytes(text)); }
		public void C(byte[] data) { u(data); }
		public string C() { return GetLastReply(); }
		/// <summary>Readies the connection for a new action.</summary>
		public void sv() { ResetTransfer(); }
		/// <summary>Whether received data goes to a local file or stream.</summary>
		public bool L() { return localFile.Length > 0 || localStream != null; }
		public void d(byte[] data, byte[] lineEnd) { WriteLocalFile(data, lineEnd); }
		public void e(int mode) { OpenLocalFile(mode); }
		public void Y() { CloseLocalFile(); }
		protected internal string lbd { get { return localFile; } set { localFile = value ?? ""; } }
		protected internal MessageStream lbf { get { return localStream as MessageStream; } }
		public void V(MessageStream stream) { AttachStream(stream); }
		/// <summary>Whether passwords are hidden in the protocol trail.</summary>
		public bool cO() { return false; }
		public int vG(string text) { return (text ?? "").Trim().Length; }
		void ITimeoutControl.qT() { DoEvents(); }
		private bool holding;
		public void vv(string value) { SetBuildNumber(value); }
		public string pH() { return GetCharset(); }
		public void pH(string file) { SetLocalFile(file); }
		public string pD() { return GetLocalFile(); }
		public string pa() { return GetLocalHost(); }
		public void mf(string value) { SetLocalHost(value); }
		public void mU(object value) { SetSyncRoot(value); }
		public FirewallSettings qr() { return GetFirewall(); }
		public void bV(FirewallSettings value) { SetFirewall(value); }
		public CertificateHandle qc() { return GetSSLAcceptServerCert(); }
		public void Xr(CertificateHandle value) { SetSSLAcceptServerCert(value); }
		public void XS(CertificateHandle value) { SetSSLCert(value); }
		public CertificateHandle qP() { return GetSSLServerCert(); }
		public int qV() { return GetSSLProvider(); }
		public void XV(int value) { SetSSLProvider(value); }
		public void Xa(int value) { SetSSLStartMode(value); }
		public string DoConfig(string configurationString) { return Config(configurationString); }
		public void DoInterrupt() { Interrupt(); }

		// LdapSession, SocketServer
		public virtual void Reinitialize() { ResetSession(); }
		internal virtual void ResetState() { }
		public virtual void SetEventSink(object sink) { SetOwner(sink); }
		public virtual void SetAsyncMode(bool value) { asyncMode = value; }
		public bool GetAsyncMode() { return asyncMode; }
		public virtual string GetEncoding() { return TextEncoding.GetCharset(); }
		/// <summary>
		/// Connects; the TLS mode in force goes to ldx (1 implicit: started here, 2 explicit: the
		/// engine asks the server, 3 none). Automatic is implicit on the well-known TLS ports.
		/// </summary>
		internal virtual void EnsureTls() {
			int port = GetRemotePort() != 0 ? GetRemotePort() : defaultPort;
			int mode = GetSslStartMode();
			if (mode == 0) mode = Array.IndexOf(new[] { 443, 465, 636, 990, 993, 995 }, port) >= 0 ? 1 : 2;
			ldx = mode;
			OpenConnection();
			if (mode == 1) StartSslHandshake();
		}
		public virtual int GetLocalPort() { return localPort; }
		public virtual void SetLocalPort(int value) { localPort = value; }
		public virtual void ProcessIncoming(byte[] data, bool eol) {
			lastReply = ByteArrayHelper.ToText(data);
			replyPending = false;
		}
		private bool asyncMode = true;
		private int localPort;
		public bool Nc() { return asyncMode; }
		public void PauseData() { SetAsyncMode(false); }
		public void ProcessData() { SetAsyncMode(true); }
		public CertificateHandle GetSslAcceptServerCert() { return GetSSLAcceptServerCert(); }
		public void SetSslAcceptServerCert(CertificateHandle value) { SetSSLAcceptServerCert(value); }
		public CertificateHandle GetSslServerCert() { return GetSSLServerCert(); }
		/// <summary>
		/// One step of waiting for the connection: a received line is handled (DoEvents); else the
		/// caller waits a moment with the lock let go, so that another thread's events (the data
		/// connection's, see ConnectionBase.Ftp.cs) can come in. A connection whose events run on
		/// their own thread only waits. While holding (SetAcceptsData(true)), received bytes are only added to
		/// the receive buffer (lba) for the engine to take.
		/// </summary>
		public void sR() {
			if (!holding || ownEventThread) {
				if (!ownEventThread && IsConnected() && (socket.T() > 0 || socket.Client.Available > 0)) DoEvents();
				else WaitForResponse(20);
				return;
			}
			if (socket.T() == 0 && socket.Fill() == 0) {
				CloseConnection(false);
				throw new EngineException2(172, "Connection closed by the server.");
			}
		}
		public virtual void nU(int seconds) { SetTimeout(seconds); }
		public virtual void StoreEventError(Exception error) { SetEventError(error == null ? null : error as EngineException2 ?? new EngineException2(error)); }
		public void Jv(int code, string message) { OnError(code, message); }
		public void nZ(int milliseconds) { Thread.Sleep(milliseconds); }
		public new int i() { return GetAuthMechanism(); }
		public void u(byte[] data) { Write(data, 0, data.Length, null); }
		public CertificateHandle qN() { return GetSSLCert(); }
		public int qh() { return GetSSLProvider(); }
		public bool cV() { return useIPv6; }
		public void XG(bool value) { useIPv6 = value; }
		public int cT() { return ipMode; }
		/// <summary>Implicit TLS on (or off, back to none) for a secure URL scheme.</summary>
		public void XI(bool secure) { SetSSLStartMode(secure ? 1 : 3); }
		/// <summary>Whether any server certificate is accepted.</summary>
		public void bX(bool value) { acceptAnyServerCert = value; }
		public bool qO() { return acceptAnyServerCert; }
		/// <summary>Takes the calling thread as the one the engine's events run on.</summary>
		public void sk() { eventThread = Thread.CurrentThread; }
		public Thread kpj { get { return eventThread; } }
		public void V(Thread thread) { eventThread = thread; }
		int ITimeoutControl.V() { return GetTimeout(); }
		int ITimeoutControl.a { get { return GetTimeout(); } }
		HrF ITimeoutControl.y { get { return pendingRequest; } set { pendingRequest = value; } }
		public override string h() { return productCode; }

		/// <summary>A TLS server needs a certificate with its private key.</summary>
		public static void N(CertificateHandle certificate, int provider) {
			if (certificate == null || certificate.Value == null || !certificate.Value.HasPrivateKey)
				throw new EngineException2(282, "The certificate has no private key.");
		}

		protected internal int ldv;
		protected internal string lbs;
		internal SocketState lbv { get { return socket; } }
		private bool useIPv6, acceptAnyServerCert;
		private int ipMode;
		private Thread eventThread;
		private HrF pendingRequest;

		// SmtpMailer
		internal virtual void InitializeState() { nQ(); }
		internal virtual void nQ() { }
		public virtual void ResetSession() { }
		internal virtual void ResetTransfer() { channels[0].BytesRemaining = channels[1].BytesRemaining = 0; lbi = 0; atLineStart = true; }
		public virtual void OnStateChanged(int mechanism) { SetAuthMechanism(mechanism); }
		protected internal virtual string ProcessSetting(SettingAccessor setting) { return ApplyOption(setting); }
		public virtual void OnStartTransfer(int direction) { FireStartTransfer(direction); }
		public virtual void OnTransfer(int direction, long bytesTransferred, byte[] text) { FireTransfer(direction, bytesTransferred, text); }
		public virtual void OnEndTransfer(int direction) { FireEndTransfer(direction); }
		public virtual void OnError(int errorCode, string description) { FireError(errorCode, description); }
		public virtual void OnTrail(int direction, string message) { FirePITrail(direction, message); }
		protected internal string a { get { return lastReply; } set { lastReply = value; } }
		protected internal object mpn { get { return syncRoot; } }
		protected internal int lbk { get { return defaultPort; } set { defaultPort = value; } }
		protected internal int ldx { get { return protocolType; } set { protocolType = value; } }
		protected internal int lbh { get { return authMechanism; } }
		protected internal string lbc { get { return attachedFile; } set { attachedFile = value ?? ""; } }
		internal TransferChannel[] lbj { get { return channels; } }
		public void P(string command, string lineEnd) { SendLine(command, lineEnd); }
		internal virtual void nZ() { DoEvents(); }
		public bool nm() { return IsConnected(); }
		public void px() { OpenConnection(); }
		public void qm() { StartSslHandshake(); }
		public void pn(bool notify) { CloseConnection(notify); }
		public void pb(string host) { SetRemoteHost(host); }
		public string qi() { return GetRemoteHost(); }
		public void GP(int port) { SetRemotePort(port); }
		public int qA() { return GetRemotePort(); }
		public int ci() { return GetSslStartMode(); }
		public void Gb(byte[] lineEnd) { SetEol(lineEnd); }
		public virtual void pt(int size) { bufferSize = size; }
		public int Nj() { return bufferSize; }
		public void vt(EngineException2 ex) { HandleError(ex); }
		public void sG() { Abort(); }
		public string cL() { return GetServicePrincipal(); }
		public byte[] Y(byte[] challenge, string user, string password) { return ComputeCramMd5Response(challenge, user, password); }
		public string e(string mechanism, string user, string password, string target, string challenge) { return GetSaslToken(mechanism, user, password, target, challenge); }
		public string S(string challenge, string user) { return GetKerberosResponse(challenge, user); }
		public void HandleEventError(EngineException2 ex) { SetEventError(ex); }
		public int GetSslProvider() { return GetSSLProvider(); }
		public void SetSslProvider(int value) { SetSSLProvider(value); }
		public void SetSslStartMode(int value) { SetSSLStartMode(value); }
		public CertificateHandle GetSslCert() { return GetSSLCert(); }
		public void SetSslCert(CertificateHandle value) { SetSSLCert(value); }
		public CertificateHandle GetAcceptServerCert() { return GetSSLAcceptServerCert(); }
		public void SetAcceptServerCert(CertificateHandle value) { SetSSLAcceptServerCert(value); }
		public CertificateHandle GetServerCert() { return GetSSLServerCert(); }
		public string GetLocalAddress() { return localHost; }
		public void SetProductName(string value) { SetProductCode(value); }

		/// <summary>Set when Kerberos (mechanism 6) is chosen.</summary>
		protected internal bool lby;
		/// <summary>The stream an upload reads from (instead of a file).</summary>
		protected internal MessageStream lbb;
		/// <summary>Bytes of the current transfer so far.</summary>
		protected internal long lbi;
		private int bufferSize;
		private bool atLineStart = true;

		public void q(MessageStream source) {
			lbb = source;
		}

		/// <summary>The size of the file to send (lbc), 0 when none is named.</summary>
		public long w() {
			return lbc.Length == 0 ? 0 : new FileInfo(lbc).Length;
		}

		/// <summary>Header lines with every line ending made CRLF and a final CRLF when missing.</summary>
		public static string d(string headers) {
			if (headers == null || headers.Length == 0) return "";
			headers = headers.Replace("\r\n", "\n").Replace("\n", "\r\n");
			return headers.EndsWith("\r\n", StringComparison.Ordinal) ? headers : headers + "\r\n";
		}

		/// <summary>Writes text to the target stream, or to the server when there is none.</summary>
		public void e(string text, MessageStream target) {
			byte[] data = ByteArrayHelper.ToBytes(text);
			Write(data, 0, data.Length, target);
		}

		/// <summary>Sends message data; mode 2 is the SMTP data form (a line's leading '.' doubled).</summary>
		public void q(byte[] data, int mode, MessageStream target) {
			u(data, 0, data.Length, mode, target);
		}

		/// <summary>Sends the file's content as message data.</summary>
		public void o(string file, int mode, int direction, bool closeAfter, MessageStream target) {
			using (FileStream source = new FileStream(file, FileMode.Open, FileAccess.Read)) Copy(source, mode, target);
		}

		/// <summary>Sends what the stream holds as message data.</summary>
		public void L(MessageStream source, int mode, int direction, bool closeAfter, MessageStream target) {
			Copy(source, mode, target);
			if (closeAfter) source.Close();
		}

		public void u(byte[] data, int offset, int count, int mode) {
			u(data, offset, count, mode, null);
		}

		private void Copy(Stream source, int mode, MessageStream target) {
			byte[] buffer = new byte[bufferSize == 0 ? 65536 : bufferSize];
			int read;
			while ((read = source.Read(buffer, 0, buffer.Length)) > 0) u(buffer, 0, read, mode, target);
		}

		private void u(byte[] data, int offset, int count, int mode, MessageStream target) {
			MemoryStream output = new MemoryStream();
			for (int k = offset; k < offset + count; k++) {
				if (mode == 2 && atLineStart && data[k] == '.') output.WriteByte((byte) '.');
				output.WriteByte(data[k]);
				atLineStart = data[k] == '\n';
			}
			byte[] chunk = output.ToArray();
			Write(chunk, 0, chunk.Length, target);
			lbi += count;
			OnTransfer(0, lbi, chunk);
		}

		private void Write(byte[] data, int offset, int count, MessageStream target) {
			try {
				if (target != null) target.Write(data, offset, count);
				else if (!IsConnected()) throw new EngineException2(107, "Not connected.");
				else socket.Stream.Write(data, offset, count);
			} catch (IOException ex) {
				throw new EngineException2(ex, 172, "Error communicating with server.");
			}
		}

	}
}
