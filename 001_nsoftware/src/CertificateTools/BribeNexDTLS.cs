/*
 * Wraps a UDP data connection with DTLS. As a listener it creates one PeerConnection per remote
 * address and port; through SingleConnectionServer it acts as a client with one shared connection.
 * OnDataIn looks up or creates the PeerConnection for each incoming datagram, runs the server
 * handshake on a background thread tracked by an AcceptWorker, and hands the bytes to that
 * connection's DtlsConnection. ProcessEvents reaps finished accept workers and pumps each
 * connected transport. PeerConnection relays transport callbacks to its IMailMessageListener,
 * whose Note methods become the virtual Raise events that subclasses override. Worker threads
 * share the connection table, the worker list and the accepting flag through the _lxD lock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Asn1Support;


namespace CertificateTools {
	
	//DTLS Configuration Settings
	internal class SecureServerBase : DataConnection, IMailMessageListener {
		private int _mtuSize = 0;
		private bool _messageFraming = false;
		/// <summary>
		/// Guarded by _lxD. OnDataIn creates new connections only while this is true, and in server
		/// mode SetActive copies the requested active state into it.
		/// </summary>
		private bool _accepting = false;
		/// <summary>
		/// True only while SetActive(false) drains accept workers. ProcessEvents reads it to
		/// interrupt handshakes that are still pending.
		/// </summary>
		private bool _stopping = false;
		private Certificate2 _serverCertificate = null;
		/// <summary>
		/// Copied onto each new transport as its pinned certificate by ApplyConnectionSettings.
		/// </summary>
		private Certificate2 _clientCertificate = null;
		private bool _logSslPackets = false;
		private bool _reuseSslSession = false;
		private int _sslSecurityFlags = 0;
		private bool _requireClientCert = false;
		
		/// <summary>
		/// ApplySetting edits fields of this object in place (_M0H, _m8H, _xFD) rather than
		/// replacing it, and the same object is passed to every transport that is configured.
		/// </summary>
		private SslOptions _certificateValidation = new SslOptions();
		
		//The maximum number of connections allowed.  Change this number to limit the number of clients.
		private int _maxConnections = 100000;
		/// <summary>
		/// Readable and writable through ApplySetting under either of two setting names.
		/// </summary>
		private string _enabledCipherSuites = "*";
		
		/// <summary>
		/// These strings start empty and are copied onto each transport at configuration time.
		/// ApplySetting reads and writes them by name.
		/// </summary>
		private string _caCertFilePaths = "";
		private string _sslCaCerts = "";
		private string _sslServerCaCerts = "";
		private bool _enableRenegotiation = true;

		/// <summary>
		/// Comma-separated hash and signature pairs with the strongest hash first. Each transport
		/// receives the list unchanged, and ApplySetting can replace it under two names.
		/// </summary>
		private string _signatureAlgorithms = "sha512-ecdsa,sha512-rsa,sha512-dsa,sha384-ecdsa,sha384-rsa,sha384-dsa,sha256-ecdsa,sha256-rsa,sha256-dsa,sha224-ecdsa,sha224-rsa,sha224-dsa,sha1-ecdsa,sha1-rsa,sha1-dsa";
		
		/// <summary>
		/// Passed as-is to each transport's supported curves. ApplySetting can replace it.
		/// </summary>
		private string _supportedGroups = "ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1";
		
		private string _keyLogFile = "";

		/// <summary>
		/// When false, the class passes data straight through: OnDataIn raises DataIn with an empty
		/// connection ID, and SendData defers to the base class.
		/// </summary>
		private bool _sslEnabled;

		//keeps track of concurrent connections to allow for non-blocking accept() which prevents unresponsive calls to doevents()
		private ObjectList _acceptWorkers = new ObjectList();
		//class created so that we could store an extra value to monitor concurrent connections with
		private class AcceptWorker {
			//the client connection
			public PeerConnection Connection;
			//determines whether or not this connection thread is active
			public bool IsStarting;
			//stores accept error if any were encountered during the handshake.  set to null otherwise.
			public System.Exception AcceptError;
			/// <summary>
			/// Holds the owner's syncRoot, so IsPending and the handshake thread's writes to
			/// IsStarting and AcceptError use the same lock as ProcessEvents.
			/// </summary>
			private object _lock;

			/// <summary>
			/// A worker starts as pending so that ProcessEvents keeps it until the handshake thread
			/// clears IsStarting.
			/// </summary>
			public AcceptWorker(PeerConnection connection, object syncRoot) {
				Connection = connection;
				IsStarting = true;
				AcceptError = null;
				_lock = syncRoot;
			}

			/// <summary>
			/// Reads under the shared lock because the handshake thread writes IsStarting
			/// concurrently.
			/// </summary>
			public bool IsPending() {
				lock (_lock) {
					return IsStarting;
				}
			}

			/// <summary>
			/// ProcessEvents calls this while stopping, to interrupt the transport of a handshake
			/// that is still pending.
			/// </summary>
			public void CloseWorker() {
				Connection.GetTransport().Interrupt();
			}
		}

		/// <summary>
		/// These three keep-alive values are copied onto each transport by ApplyConnectionSettings.
		/// ApplySetting can read and change each of them.
		/// </summary>
		private int _keepAliveTime = 60;
		private int _keepAliveInterval = 2;
		private int _keepAliveMode = 1;
		
		/// <summary>
		/// True for a listener: SetActive validates the server certificate and tears down the whole
		/// table, and ProcessEvents manages accept workers. False for client use, where only
		/// _sharedConnection is involved.
		/// </summary>
		private bool _serverMode;
		private bool _requireServerCertificate = true;
		/// <summary>
		/// Keyed by connection ID, which ApplyConnectionSettings sets to "address:port"; for
		/// example, "hostA" on port 5684 gives "hostA:5684". Additions, removals and clearing go
		/// through _lxD.
		/// </summary>
		internal System.Collections.Hashtable Connections = new System.Collections.Hashtable();

		/// <summary>
		/// The connection used for client-side sending. FindConnection checks it before the table,
		/// and CreateSharedConnection does not add it to Connections.
		/// </summary>
		private PeerConnection _sharedConnection;

		/// <summary>
		/// Defaults to plain UDP in server mode.
		/// </summary>
		public SecureServerBase(object owner, object syncRoot) : base(owner, syncRoot) {
			_sslEnabled = false;
			_serverMode = true;
		}

		public SecureServerBase(object owner, object syncRoot, bool sslEnabled, bool serverMode) : base(owner, syncRoot) {
			_sslEnabled = sslEnabled;
			_serverMode = serverMode;
		}

		/// <summary>
		/// Does nothing when the value is unchanged. Otherwise the change is refused with error 117
		/// while _weH() reports true.
		/// </summary>
		public virtual void SetSslEnabled(bool enabled) {
			if (enabled == _sslEnabled) {
				return;
			}
			if (_weH()) {
				throw new NativeException(117, "Cannot change the SSLEnabled when control is Active.");
			}
			_sslEnabled = enabled;
		}

		public void SetMtuSize(int size) {
			_mtuSize = size;
		}

		public virtual void SetMessageFraming(bool enabled) {
			_messageFraming = enabled;
		}

		/// <summary>
		/// Locked because the receive path reads the flag through IsAccepting.
		/// </summary>
		public virtual void SetAccepting(bool accepting) {
			lock (_lxD) {
				_accepting = accepting;
			}
		}

		public virtual void SetServerCertificate(Certificate2 certificate) {
			_serverCertificate = certificate;
		}

		public virtual void SetRequireClientCert(bool required) {
			_requireClientCert = required;
		}

		public void SetCertificateValidation(SslOptions options) {
			_certificateValidation = options;
		}

		public void SetServerMode(bool serverMode) {
			_serverMode = serverMode;
		}

		public void SetRequireServerCertificate(bool required) {
			_requireServerCertificate = required;
		}

		public virtual bool GetSslEnabled() {
			return _sslEnabled;
		}

		public int GetMtuSize() {
			return _mtuSize;
		}

		public bool IsAccepting() {
			lock (_lxD) {
				return _accepting;
			}
		}

		public virtual bool GetMessageFraming() {
			return _messageFraming;
		}

		public virtual Certificate2 GetServerCertificate() {
			return _serverCertificate;
		}

		public virtual bool GetRequireClientCert() {
			return _requireClientCert;
		}

		public SslOptions GetCertificateValidation() {
			return _certificateValidation;
		}

		public bool GetServerMode() {
			return _serverMode;
		}

		public bool GetRequireServerCertificate() {
			return _requireServerCertificate;
		}

		public System.Collections.Hashtable GetConnections() {
			return Connections;
		}
		
		/// <summary>
		/// Checks the shared connection first, by exact address string and port, then looks up the
		/// table under the "address:port" key. Both steps run under _lxD, so the table cannot
		/// change between them.
		/// </summary>
		private PeerConnection FindConnection(string address, int port) {
			lock (_lxD) {
				if ((_sharedConnection != null) && address.Equals(_sharedConnection.GetRemoteAddress()) && port == _sharedConnection.GetRemotePort()) {
					return _sharedConnection;
				}
				return (PeerConnection)ThreadWaiter._d4g(GetConnections(), address + ":" + port.ToString());
			}
		}

		// Allows lookup of the PeerConnection object using the connection ID.
		protected internal PeerConnection GetConnectionById(string connectionId, bool required) {
			// ApplySetting passes required=true, so an unknown ID raises a NativeException naming
			// it. SetActive passes false and skips entries that come back null.
			lock (_lxD) {
				PeerConnection connection = null;
				connection = (PeerConnection)ThreadWaiter._d4g(GetConnections(), connectionId);
				if (required && connection == null) {
					throw new NativeException("Invalid ConnectionId: " + connectionId);
				}
				return connection;
			}
		}

		/// <summary>
		/// The key comes from GetConnectionId, so ApplyConnectionSettings must run first to give
		/// the connection its "address:port" ID.
		/// </summary>
		private void AddConnection(PeerConnection connection) {
			lock (_lxD) {
				ThreadWaiter._oFI(Connections, connection.GetConnectionId(), connection);
			}
		}
		
		private void ClearConnections() {
			lock (_lxD) {
				Connections.Clear();
			}
		}

		/// <summary>
		/// Called when a handshake fails or a connection reports a disconnect. The PeerConnection
		/// itself is not closed here.
		/// </summary>
		private void RemoveConnection(string connectionId) {
			lock (_lxD) {
				Connections.Remove((object)connectionId);
			}
		}

		/// <summary>
		/// Copies the server's current settings onto a connection and its transport. Int, bool and
		/// string values are taken at call time, so later changes to them do not reach connections
		/// that are already configured. The ID set here is the key that FindConnection and
		/// AddConnection use.
		/// </summary>
		protected internal void ApplyConnectionSettings(PeerConnection connection, string address, int port) {
			connection.SetConnectionId(address + ":" + port.ToString());
			connection.SetRemoteAddress(address);
			connection.SetRemotePort(port);
			connection.SetLocalAddress(_jle());
			connection.SetSendTimeout(GetLocalPort());

			// A handshake timeout of 0 from _ugA() is replaced by 5.
			connection.GetTransport().SetHandshakeTimeout((_ugA() == 0) ? 5 : _ugA());
			connection.GetTransport().SetRequireClientCertificate(_messageFraming);
			connection.GetTransport().SetServerCertificate(_serverCertificate);
			connection.GetTransport().SetPinnedCertificate(_clientCertificate);
			connection.GetTransport().SetLogLevel(_Byj);
			connection.GetTransport().SetTraceEnabled(_logSslPackets);
			connection.GetTransport().SetHostName(_enabledCipherSuites);
			connection.GetTransport().SetIdleLimit(_mtuSize);
			connection.GetTransport().SetKeepAliveEnabled(_requireClientCert);
			connection.GetTransport().SetHeartbeatMode(_keepAliveMode);
			connection.GetTransport().SetKeepAliveInterval(_keepAliveTime);
			connection.GetTransport().SetKeepAliveTimeout(_keepAliveInterval);
			connection.GetTransport().SetVerifyOptions(_certificateValidation);
			connection.GetTransport().SetPrivateKeyPassword(_caCertFilePaths);
			connection.GetTransport().SetCaCertificatesPath(_sslCaCerts);
			connection.GetTransport().SetSessionResumeAllowed(_reuseSslSession);
			connection.GetTransport().SetRenegotiationAllowed(_enableRenegotiation);
			connection.GetTransport().SetVerifyFlags(_sslSecurityFlags);
			connection.GetTransport().SetExpectedPeerName(_sslServerCaCerts);
			connection.GetTransport().SetSignatureAlgorithms(_signatureAlgorithms);
			connection.GetTransport().SetSupportedCurves(_supportedGroups);
			connection.GetTransport().SetKeyLogFile(_keyLogFile);
		}
		
		/// <summary>
		/// Returns early when _weH() already equals the request. In server mode with SSL and
		/// _requireServerCertificate set, activation fails with 404 unless a certificate with a
		/// private key is present. Deactivation drains accept workers before closing connections.
		/// The base state then changes, and Accepting follows it.
		/// </summary>
		public override void SetActive(bool active) {
			if (_weH() == active) {
				return;
			}

			if (_serverMode) {
				if (active && _sslEnabled && _requireServerCertificate) {
					if (_serverCertificate == null) {
						throw new NativeException(404, "Server certificate is required");
					}
					if (!_serverCertificate.HasPrivateKey()) {
						throw new NativeException(404, "Server certificate private key is required");
					}
				}

				//disconnect all connections if DTLS listener, or just the single connection if not a listener.
				if (!active && _sslEnabled) {
					// _aEi is called repeatedly until no accept worker remains. ProcessEvents is
					// what interrupts pending workers while _stopping is true and drops finished
					// ones from the list.
					_stopping = true;
					while (_acceptWorkers.Count > 0) {
						_aEi();
					}
					_stopping = false;
					// Each remaining transport is closed, and the whole table is cleared
					// afterwards.
					System.Collections.IEnumerator keys = ThreadWaiter._eqD(Connections);
					while (keys.MoveNext()) {
						PeerConnection connection = GetConnectionById((string)keys.Current, false);
						if (connection != null) {
							connection.GetTransport().Close3();
						}
					}
					ClearConnections();
				}
			} else if (!active && _sslEnabled && _sharedConnection != null) {
				// In client mode, deactivation closes only the shared connection.
				_sharedConnection.GetTransport().Close3();
			}

			// The base state changes before Accepting. On activation, new peers are therefore
			// accepted only once the base is active.
			base.SetActive(active);
			if (_serverMode) {
				SetAccepting(active);
			}
		}
		
		/// <summary>
		/// In client mode it only pumps the base. In server mode it also reaps accept workers and
		/// then gives each connected transport a short wait to process its work.
		/// </summary>
		internal override void ProcessEvents(int timeout) {
			base.ProcessEvents(timeout);
			if (!_serverMode) {
				return;
			}

			//check each accept worker to see if its thread is done, keep the pending ones in a new list, otherwise report the error, if any, it encountered.
			ObjectList pending = new ObjectList();
			// Workers still handshaking are kept, and are interrupted while stopping. Finished
			// workers are dropped; a failed one is logged and its connection removed from the
			// table, while a successful one stays in Connections.
			lock (_lxD) {
				for (int i = 0; i < _acceptWorkers.Count; i++) {
					AcceptWorker worker = (AcceptWorker)_acceptWorkers[i];
					if (worker.IsPending()) {
						if (_stopping) {
							worker.CloseWorker();
						}
						pending.Add(worker);
					} else if (worker.AcceptError != null) {
						NoteAddress(worker.Connection, 1, "Accept error" + NativeException._9NG(worker.AcceptError), "Info");
						RemoveConnection(worker.Connection.GetConnectionId());
					}
				}
				// Replacing the list instead of removing items in place avoids shifting indices
				// during the loop.
				_acceptWorkers = pending;
			}

			//call do events on PeerConnection objects, cloning first to prevent "Collection was modified after the enumerator was instantiated" exception.
			System.Collections.Hashtable snapshot = (System.Collections.Hashtable)Connections.Clone();
			System.Collections.IEnumerator keys = ThreadWaiter._eqD(snapshot);
			while (keys.MoveNext()) {
				object key = keys.Current;
				PeerConnection connection = (PeerConnection)ThreadWaiter._d4g(snapshot, key);
				// Only connected transports are pumped. A NativeException is reported as an error
				// and closes that connection, and the loop continues with the rest.
				if (connection != null && connection.GetTransport().IsConnected()) {
					try {
						connection.GetTransport().WaitShort();
					} catch (NativeException ex) {
						NoteHeaderLine(connection, 0, "DoEvents error: " + ex._UFE());
						connection.GetTransport().Close3();
					}
				}
			}
		}

		/// <summary>
		/// Each branch matches a setting name. A read (when _5We() is true) returns the current
		/// value as text; a write stores the parsed value and falls through to return "". Booleans
		/// read back as "True" or "False" through ToString, and unmatched names go to the base
		/// class.
		/// </summary>
		protected internal override string ApplySetting(PropertyRequest request) {
			
			if (request._iZd("EnabledCipherSuites") || request._iZd("SSLEnabledCipherSuites")) {
				if (request._5We()) {
					return _enabledCipherSuites;
				}
				
				_enabledCipherSuites = request._wic();
			}
			else if (request._iZd("MaxConnections")) {
				if (request._5We()) {
					return _maxConnections.ToString() ?? "";
				}
				
				_maxConnections = request._oSg();
			}
			else if (request._iZd("KeepAliveMode")) {
				if (request._5We()) {
					return _keepAliveMode.ToString() ?? "";
				}
				
				_keepAliveMode = request._oSg();
			}
			else if (request._iZd("LogSSLPackets")) {
				if (request._5We()) {
					return _logSslPackets.ToString() ?? "";
				}
				
				_logSslPackets = request._lqH();
			}
			else if (request._iZd("KeepAliveTime")) {
				if (request._5We()) {
					return _keepAliveTime.ToString() ?? "";
				}
				
				_keepAliveTime = request._oSg();
			}
			else if (request._iZd("KeepAliveInterval")) {
				if (request._5We()) {
					return _keepAliveInterval.ToString() ?? "";
				}
				
				_keepAliveInterval = request._oSg();
			}
			else if (request._iZd("UseRawPublicKey")) {
				if (request._5We()) {
					return _certificateValidation._M0H.ToString() ?? "";
				}
				
				_certificateValidation._M0H = request._lqH();
			}
			else if (request._iZd("CACertFilePaths")) {
				if (request._5We()) {
					return _caCertFilePaths;
				}
				
				_caCertFilePaths = request._wic();
			}
			else if (request._iZd("SSLCACerts")) {
				if (request._5We()) {
					return _sslCaCerts;
				}
				
				_sslCaCerts = request._wic();
			}
			else if (request._iZd("ReuseSSLSession")) {
				if (request._5We()) {
					return _reuseSslSession.ToString() ?? "";
				}
				
				_reuseSslSession = request._lqH();
			}
			else if (request._iZd("SSLCheckCRL")) {
				if (request._5We()) {
					return _certificateValidation._m8H.ToString() ?? "";
				}
				
				_certificateValidation._m8H = request._oSg();
			}
			else if (request._iZd("SSLCheckOCSP")) {
				if (request._5We()) {
					return _certificateValidation._xFD.ToString() ?? "";
				}
				
				_certificateValidation._xFD = request._oSg();
			}
			else if (request._iZd("SSLEnableRenegotiation")) {
				if (request._5We()) {
					return _enableRenegotiation.ToString() ?? "";
				}
				
				_enableRenegotiation = request._lqH();
			}
			else if (request._5We() && ((((((request._iZd("SSLNegotiatedVersion") || request._iZd("SSLNegotiatedCipher")) || request._iZd("SSLNegotiatedCipherSuite")) || request._iZd("SSLNegotiatedKeySize")) || request._iZd("SSLNegotiatedKeyExchange")) || request._iZd("SSLNegotiatedKeyExchangeSize")))) {
				System.Collections.Hashtable info = null;
				string connectionId = request._INB();
				if (StringUtil._jEb(connectionId)) {
					info = _sharedConnection.GetTransport().GetConnectionInfo();
				} else {
					info = GetConnectionById(connectionId, true).GetTransport().GetConnectionInfo();
				}
				if (!info.ContainsKey(request._Twd())) {
					return "";
				}
				return (string) ThreadWaiter._d4g(info, request._Twd());
			}
			else if (request._iZd("SSLSecurityFlags")) {
				if (request._5We()) {
					return _sslSecurityFlags.ToString() ?? "";
				}
				
				_sslSecurityFlags = request._oSg();
			}
			else if (request._iZd("SSLServerCACerts") || request._iZd("SSLClientCACerts")) {
				if (request._5We()) {
					return _sslServerCaCerts;
				}
				
				_sslServerCaCerts = request._wic();
			}
			else if (request._iZd("SignatureAlgorithms") || request._iZd("TLS12SignatureAlgorithms")) {
				if (request._5We()) {
					return _signatureAlgorithms;
				}
				
				_signatureAlgorithms = request._wic();
			}
			else if (request._iZd("SupportedGroups") || request._iZd("TLS12SupportedGroups")) {
				if (request._5We()) {
					return _supportedGroups;
				}
				
				_supportedGroups = request._wic();
			}
			else if (request._iZd("SSLEnabledProtocols")) {
				// Returns the fixed value 3072 (1024 | 2048) for both reads and writes. A write
				// stores nothing.
				return (1024 | 2048).ToString() ?? "";
			}
			else if (request._iZd("SSLKeyLogFile")) {
				if (request._5We()) {
					return _keyLogFile;
				}
				_keyLogFile = request._wic();
			}
			else {
				return base.ApplySetting(request);
			}
			return "";
		}
		
		//DTLS-specific Configuration Settings
		public virtual void SetClientCertificate(Certificate2 certificate) {
			_clientCertificate = certificate;
		}

		public virtual Certificate2 GetClientCertificate() {
			return _clientCertificate;
		}

		/// <summary>
		/// Returns the peer certificate only for a shared connection in the client role; otherwise
		/// it returns null.
		/// </summary>
		public virtual Certificate2 GetConnectionCertificate() {
			PeerConnection connection = _sharedConnection;
			if ((connection != null) && connection.GetTransport().IsClientRole()) {
				return connection.GetTransport().GetPeerCertificate();
			}
			return null;
		}

		/// <summary>
		/// With SSL on, data goes to the connection matching the current remote address and port
		/// from _sLG() and _L4b(). If none matches, any old shared connection is closed, and a new
		/// one is created and starts a client handshake before it receives the data.
		/// </summary>
		public override void SendData(byte[] data) {
			if (_sslEnabled) {
				PeerConnection connection = FindConnection(_sLG(), _L4b());
				if (connection == null) {
					if (_sharedConnection != null) {
						_sharedConnection.GetTransport().Close3();
					}
					CreateSharedConnection();
					_sharedConnection.GetTransport().StartClientHandshake();
					connection = _sharedConnection;
				}
				connection.GetTransport().SendData(data);
				return;
			}
			base.SendData(data);
		}

		/// <summary>
		/// Replaces the shared connection without closing the previous one, so SendData closes it
		/// first. The new connection is not added to Connections.
		/// </summary>
		protected internal PeerConnection CreateSharedConnection() {
			_sharedConnection = new PeerConnection(this, _lxD);
			ApplyConnectionSettings(_sharedConnection, _sLG(), _L4b());
			return _sharedConnection;
		}
		
		/// <summary>
		/// Routes each datagram to its peer's connection, creating one for a new peer when allowed.
		/// Failures from NativeException are logged and handed to _N0G instead of propagating.
		/// </summary>
		public override void OnDataIn(byte[] data, string address, int port) {
			if (!_sslEnabled) {
				RaiseDataIn("", address, port, data);
				return;
			}
			try {
				PeerConnection connection = FindConnection(address, port);
				// A connection can be created only for a datagram that DtlsConnection recognizes
				// as a ClientHello from an unknown peer, and only while accepting.
				if ((connection == null) && IsAccepting() && DtlsConnection.IsClientHelloDatagram(data)) {
					// accept[0] starts true while under the limit; for example, 99999 connections
					// against the default of 100000. An OnAcceptCheck override can change it
					// either way.
					bool[] accept = new bool[] { Connections.Count < _maxConnections};
					OnAcceptCheck(address, port, accept);
					//newly accepted connection
					if (accept[0]) {
						connection = new PeerConnection(this, _lxD);
						ApplyConnectionSettings(connection, address, port);
						// Added to the table before the handshake thread starts, so later
						// datagrams from the same peer find this connection.
						AddConnection(connection);
						//if dtls listener, accept connection on another thread to offload the potentially slow handshake process
						AcceptWorker worker = new AcceptWorker(connection, _lxD);
						Thread acceptThread = new Thread(AcceptConnection);
						acceptThread.IsBackground = true;
						acceptThread.Start(worker);
						// The worker is registered under the same lock that ProcessEvents holds
						// while scanning, so the scan sees either the whole list or the list
						// including it.
						lock (_lxD) {
							_acceptWorkers.Add(worker);
						}
					}
				}
				// Reached for a non-ClientHello datagram from an unknown peer, or when the peer
				// was not accepted.
				if (connection == null) {
					RaiseError("", 0, "No connection available, sourceAddress: " + address + ", sourcePort: " + port.ToString());
					return;
				}
				// The ClientHello that triggered the new connection is fed to that connection too.
				connection.ReceiveData(data);
			} catch (NativeException ex) {
				RaiseLog("", 1, "DataIn error: " + ex._UFE(), "Info");
				_N0G(ex);
			}
		}
		
		/// <summary>
		/// Deactivates first, so workers and connections are closed, then drops the shared
		/// connection and any table entries before the base shutdown.
		/// </summary>
		protected internal override void Shutdown()  {
			SetActive(false);
			_sharedConnection = null;
			ClearConnections();
			base.Shutdown();
		}
		
		/// <summary>
		/// Each IMailMessageListener callback from PeerConnection maps onto a Raise event that
		/// carries the connection's ID.
		/// </summary>
		public void NoteAttachment(PeerConnection connection, int statusCode, string description) {
			RaiseConnected(connection.GetConnectionId(), connection.GetRemoteAddress(), connection.GetRemotePort(), statusCode, description);
		}

		/// <summary>
		/// Removes the table entry before raising the event, so handlers can no longer find the
		/// connection by its ID.
		/// </summary>
		public void NoteBody(PeerConnection connection, int statusCode, string description) {
			string connectionId = connection.GetConnectionId();
			RemoveConnection(connectionId);
			RaiseDisconnected(connectionId, statusCode, description);
		}

		/// <summary>
		/// Sets the base remote address and port to this connection's peer, then hands the bytes to
		/// base._SwD. All three steps run under _lxD so they do not interleave with another
		/// connection's.
		/// </summary>
		public void NoteRaw(PeerConnection connection, byte[] data) {
			lock (_lxD) {
				_LaE(connection.GetRemoteAddress());
				_dKF(connection.GetRemotePort());
				base._SwD(data, 0, data.Length);
			}
		}

		public void NoteHeader(PeerConnection connection, byte[] data) {
			RaiseDataIn(connection.GetConnectionId(), connection.GetRemoteAddress(), connection.GetRemotePort(), data);
		}

		public void FinishMessage() {
			base.ProcessEvents(20);
		}

		public void NoteHeaderLine(PeerConnection connection, int errorCode, string description) {
			RaiseError(connection.GetConnectionId(), errorCode, description);
		}

		public void NoteAddress(PeerConnection connection, int logLevel, string message, string logType) {
			RaiseLog(connection.GetConnectionId(), logLevel, message, logType);
		}

		public void NoteSubject(PeerConnection connection, string message) {
			RaiseSslStatus(connection.GetConnectionId(), message);
		}

		/// <summary>
		/// Client-role connections raise the server-authentication event, and server-role
		/// connections raise the client authentication request. Handlers share the accept array, so
		/// setting accept[0] is seen by the transport.
		/// </summary>
		public void NoteParts(PeerConnection connection, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (connection.GetTransport().IsClientRole()) {
				RaiseSslAuthentication(connection.GetConnectionId(), certEncoded, certSubject, certIssuer, status, accept);
				return;
			}
			RaiseAuthenticationRequest(connection.GetConnectionId(), certEncoded, certSubject, certIssuer, status, accept);
		}

		//event calls
		protected internal virtual void OnAcceptCheck(string address, int port, bool[] accept) {
		}
		
		/// <summary>
		/// These hooks are empty here. SingleConnectionServer overrides them to forward events to
		/// its owner.
		/// </summary>
		protected internal virtual void RaiseConnected(string connectionId, string address, int port, int statusCode, string description) {
		}

		protected internal virtual void RaiseDisconnected(string connectionId, int statusCode, string description) {
		}
		
		protected internal virtual void RaiseDataIn(string connectionId, string address, int port, byte[] data) {
		}
		
		protected internal virtual void RaiseError(string connectionId, int errorCode, string description) {
		}
		
		protected internal virtual void RaiseLog(string connectionId, int logLevel, string message, string logType) {
		}

		protected internal virtual void RaiseSslStatus(string connectionId, string message) {
		}
		
		protected internal virtual void RaiseAuthenticationRequest(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
		}
		
		protected internal virtual void RaiseSslAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
		}

		//creating a new thread for the sole purpose of doing the accept handshake outside of the event loop to prevent blocking on client helo's
		private void AcceptConnection(object state) {
			//stay in the handshake until it is complete or an exception was thrown, then exit thread and take note for future use
			SecureServerBase.AcceptWorker worker = (SecureServerBase.AcceptWorker)state;
			// IsStarting is cleared on both success and failure, so ProcessEvents stops treating
			// the worker as pending. AcceptError is written under the same lock just before
			// IsStarting, so a reader that sees a finished worker also sees its error.
			try {
				worker.Connection.GetTransport().StartServerHandshake();
				lock (_lxD) {
					worker.IsStarting = false;
				}
			} catch (System.Exception ex) {
				lock (_lxD) {
					worker.AcceptError = ex;
					worker.IsStarting = false;
				}
			}
		}
	}
	

	#region Event Sink Classes

	#region DTLSServerEventSink Class
	/// <summary>
	/// This class routes events from DTLSServer as delegate calls.
	/// </summary>
	/// <remarks>
	/// This class is only for internal use.
	/// </remarks>
	internal class SingleConnectionServer : SecureServerBase, IMailMessageListener {
		/// <summary>
		/// Created once in the constructor as the shared connection. SetConnected resets and
		/// reconfigures it for each connect.
		/// </summary>
		private PeerConnection _connection;

		//a reference to the client that owns this object, if any.
		private IUdpEventListener _owner;

		/// <summary>
		/// Client-mode DTLS, with SSL on and server mode off. Events reach the owner only when it
		/// implements IUdpEventListener.
		/// </summary>
		public SingleConnectionServer(object owner, object syncRoot) : base(owner, syncRoot, true, false) {
			if (owner is IUdpEventListener) {
				_owner = (IUdpEventListener)owner;
			}

			_connection = CreateSharedConnection();
		}

		public bool IsConnectionReady() {
			return _connection.GetTransport().IsConnected();
		}

		/// <summary>
		/// Connecting activates the base first, resets the connection to a fresh transport, applies
		/// settings for the current remote address and port, and starts a client handshake; any
		/// failure deactivates the base before rethrowing. Disconnecting closes the transport and
		/// then deactivates.
		/// </summary>
		public void SetConnected(bool connected) {
			//Changes the DTLS state of the connection
			if (connected) {
				try {
					_2sh();
					base.SetActive(true); //Turn this on so that we enter/exit listen mode properly when calling Disconnect/Connect
					_connection.Reset();
					ApplyConnectionSettings(_connection, _sLG(), _L4b());
					_connection.GetTransport().StartClientHandshake();
				}
				catch (System.Exception ex) {
					base.SetActive(false);
					throw ex;
				}
			}
			else {
				_connection.GetTransport().Close3();
				base.SetActive(false);
			}
		}
		/// <summary>
		/// Reflects the connection's send flag, not whether the transport is connected.
		/// </summary>
		public override bool IsSendAllowed() {
			return _connection.IsSendReady();
		}

		public override void SetSendEnabled(bool enabled) {
			_connection.SetSendEnabled(enabled);
		}
		
		/// <summary>
		/// All send overloads bypass the base UDP send and go through the DTLS transport.
		/// </summary>
		public override void SendBytes(byte[] data) {
			_connection.GetTransport().SendData(data);
		}

		public override void SendSegment(byte[] data, int offset, int length) {
			_connection.GetTransport().SendData(StringUtil._cQj(data, offset, length));
		}

		public override void SendText(string text) {
			_connection.GetTransport().SendData(StringUtil._2dF(text, _gEb()));
		}

		public void Connect() {
			SetConnected(true);
		}

		public void Disconnect() {
			SetConnected(false);
		}

		public override void EnableSending() {
			SetSendEnabled(true);
		}

		public override void DisableSending() {
			SetSendEnabled(false);
		}
		
		/// <summary>
		/// A NativeException from either step is reported, the connection is dropped through
		/// Disconnect, and the error is rethrown wrapped.
		/// </summary>
		internal override void ProcessEvents(int timeout) {
			try {
				base.ProcessEvents(timeout);
				_connection.GetTransport().WaitShort();
			} catch (NativeException ex) {
				RaiseError(0, "DoEvents error: " + ex._UFE());
				Disconnect();
				throw new NativeException(ex);
			}
		}
		
		protected internal override void Shutdown() {
			base.Shutdown();
			_A1D(60);
		}

		/// <summary>
		/// The owner receives _AiJ() and _L4b() rather than the event's own address and port.
		/// </summary>
		protected internal override void RaiseConnected(string connectionId, string address, int port, int statusCode, string description) {
			if (_owner != null) {
				_owner.FireConnected(_AiJ(), _L4b(), statusCode, description);
			}
		}

		/// <summary>
		/// Tears down the connection first, ignoring any error, then reports status 0 with an empty
		/// description whatever the original code was.
		/// </summary>
		protected internal override void RaiseDisconnected(string connectionId, int statusCode, string description) {
			try {
				SetConnected(false);
			} catch (System.Exception) {
			}
			if (_owner != null) {
				_owner.FireDisconnected(_AiJ(), _L4b(), 0, "");
			}
		}

		protected internal override void RaiseDataIn(string connectionId, string address, int port, byte[] data) {
			if (_owner != null) {
				_owner.FireDataIn(data, address, port);
			}
		}

		protected internal override void RaiseLog(string connectionId, int logLevel, string message, string logType) {
			if (_owner != null) {
				_owner.FireLog(logLevel, message, logType);
			}
		}
		
		protected internal override void RaiseError(string connectionId, int errorCode, string description) {
			if (_owner != null) {
				_owner.FireError(errorCode, description);
			}
		}

		protected internal override void RaiseSslStatus(string connectionId, string message) {
			if (_owner != null) {
				_owner.FireSSLStatus(message);
			}
		}

		/// <summary>
		/// Only the server-authentication path is forwarded. A client authentication request
		/// reaches the empty base hook.
		/// </summary>
		protected internal override void RaiseSslAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (_owner != null) {
				_owner.FireSSLServerAuthentication(_AiJ(), _L4b(), certEncoded, certSubject, certIssuer, status, accept);
			}
		}
	}
	#endregion

	#endregion

	/// <summary>
	/// Pairs one DTLS transport with its peer's identity and relays the transport's IPacketWriter
	/// callbacks to the listener.
	/// </summary>
	internal class PeerConnection : ICloneable, IPacketWriter {
		private int _remotePort;
		private int _sendTimeout;
		private object _lock;
		private DtlsConnection _transport;
		private IMailMessageListener _listener;
		private string _connectionId = "";
		private string _remoteAddress = "";
		private string _localAddress = "";
		private bool _sendEnabled = true;
		
		/// <summary>
		/// Datagrams received while sending is disabled, kept in arrival order and replayed when it
		/// is re-enabled.
		/// </summary>
		private List<byte[]> _pending = new List<byte[]>();
		
		public PeerConnection(IMailMessageListener listener, object syncRoot)  {
			_listener = listener;
			_lock = syncRoot;
			_transport = new DtlsConnection(this, syncRoot);
		}

		/// <summary>
		/// Clears identity and queued datagrams and builds a fresh DtlsConnection on the same lock,
		/// so the object can be reused for a new handshake. The old transport is dropped without
		/// being closed here.
		/// </summary>
		public void Reset() {
			_connectionId = "";
			_remoteAddress = "";
			_remotePort = 0;
			_localAddress = "";
			_sendTimeout = 0;
			_sendEnabled = true;
			_pending = new List<byte[]>();
			_transport = new DtlsConnection(this, _lock);
		}

		public void SetConnectionId(string connectionId) {
			_connectionId = connectionId;
		}
		
		public void SetLocalAddress(string address) {
			_localAddress = address;
		}
		
		public void SetSendTimeout(int timeout) {
			_sendTimeout = timeout;
		}
		
		public void SetRemoteAddress(string address) {
			_remoteAddress = address;
		}
		
		public void SetRemotePort(int port) {
			_remotePort = port;
		}

		public DtlsConnection GetTransport() {
			return _transport;
		}

		public string GetConnectionId() {
			return _connectionId;
		}
		
		public string GetLocalAddress() {
			return _localAddress;
		}
		
		public int GetSendTimeout() {
			return _sendTimeout;
		}

		public string GetRemoteAddress() {
			return _remoteAddress;
		}
		
		public int GetRemotePort() {
			return _remotePort;
		}
		
		/// <summary>
		/// Each IPacketWriter callback forwards to the listener's matching Note method, with this
		/// connection as the source.
		/// </summary>
		public void WriteCommand(int statusCode, string description) {
			_listener.NoteAttachment(this, statusCode, description);
		}

		public void WriteResponse(int statusCode, string description) {
			_listener.NoteBody(this, statusCode, description);
		}
		
		public void WriteData(byte[] data) {
			_listener.NoteRaw(this, data);
		}
		
		public void WriteRaw(byte[] data) {
			_listener.NoteHeader(this, data);
		}
		
		public void Commit() {
			_listener.FinishMessage();
		}
		
		public void WriteStatus(int logLevel, string message, string logType) {
			_listener.NoteAddress(this, logLevel, message, logType);
		}
		
		public void WriteText(string message) {
			_listener.NoteSubject(this, message);
		}
		
		public void WriteMessage(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			_listener.NoteParts(this, certEncoded, certSubject, certIssuer, status, accept);
		}
		
		/// <summary>
		/// Under the shared lock, a datagram goes straight to the transport when enabled, or is
		/// queued otherwise.
		/// </summary>
		public void ReceiveData(byte[] data) {
			lock (_lock) {
				if (_sendEnabled) {
					_transport.ProcessDatagram(data);
					return;
				}
				_pending.Add(data);
			}
		}
		
		/// <summary>
		/// Re-enabling replays queued datagrams in order but stops if the transport disconnects,
		/// and the queue is cleared either way. With three queued and a disconnect after the first,
		/// the other two are discarded. Disabling is refused with error 402 when the transport is
		/// not connected.
		/// </summary>
		public void SetSendEnabled(bool enabled) {
			lock (_lock) {
				if (enabled == _sendEnabled) {
					return;
				}
				if (enabled) {
					_sendEnabled = true;
					for (int i = 0; i < _pending.Count && _transport.IsConnected(); i++) {
						_transport.ProcessDatagram((byte[]) _pending[i]);
					}
					_pending.Clear();
					return;
				}
				if (!_transport.IsConnected()) {
					_listener.NoteHeaderLine(this, 402, "Not connect");
					return;
				}
				_sendEnabled = false;
			}
		}

		public bool IsSendReady() {
			return _sendEnabled;
		}
		
		/// <summary>
		/// Cloning is rejected with error 702.
		/// </summary>
		public virtual object Clone() {
			throw new NativeException(702, "Clone is not supported by DTLSConnection.");
		}
	}
}
