/*
 * Links a QUIC connection to a TlsConnection. It builds the first handshake flight, feeds received
 * handshake bytes into TLS, and derives per-direction packet keys (handshake, first, next) from
 * the secrets TLS exposes. Key updates are tracked through keyUpdating, keyPhase and previousKeys.
 * TLS calls back through SendData, Connect and the Fire methods, which route output and
 * certificate decisions to the connection. BuildClientHello must run before anything that uses
 * tls.
 */
using System;

namespace CertificateTools {
	internal class TlsSession : ISocketChannel, ISslEventListener, ISslEvents {
		public const int Initial = 0;

		public const int EarlyData = 1;

		public const int Handshake = 2;

		public const int Application = 3;

		public const int Closing = 4;

		public const int PhaseZero = 0;

		public const int PhaseOne = 1;

		public const int PhaseTwo = 2;

		public const int PhaseThree = 3;

		const int Aes128GcmSuite = 4865;

		const int Aes256GcmSuite = 4866;

		const int ChaCha20Suite = 4867;

		public const int DefaultKeySize = 16;

		TransportParameters transportParameters;

		byte[] pendingInput = ByteConstants._yQc;

		byte[] pendingOutput = ByteConstants._yQc;

		string serverName = "";

		string cipherSuites = "";

		ByteBuffer2 handshakeBuffer = new ByteBuffer2();

		ByteBuffer2 secondaryBuffer = new ByteBuffer2();

		TlsConnection tls;

		/// <summary>
		/// The value is 0 before BuildClientHello, 1 while it configures TLS and 2 afterwards;
		/// SendData checks for 2 to decide between buffering and forwarding.
		/// </summary>
		int state = 0;

		bool clientMode = true;

		byte[] lastConnectionId = ByteConstants._yQc;

		PacketKeys initialKeys;

		PacketKeys clientHandshakeKeys;

		PacketKeys serverHandshakeKeys;

		PacketKeys clientFirstKeys;

		PacketKeys serverFirstKeys;

		PacketKeys clientNextKeys;

		PacketKeys serverNextKeys;

		QuicConnection connection;

		bool keyUpdating = false;

		int keyPhase = 0;

		long keyUpdateDeadline = 0;

		long keyUpdatePacketNumber = -1;

		PacketKeys previousKeys;

		bool skipCertVerification = false;

		Certificate2 expectedCertificate;

		Certificate2 peerCertificate;

		Certificate2 localCertificate;

		public TlsSession(QuicConnection e) {
			this.connection = e;
		}

		public bool IsClient() {
			return connection.IsClient();
		}

		public long GetQuicVersion() {
			return connection.GetVersionNumber();
		}

		public PacketKeys GetInitialKeys() {
			return initialKeys;
		}

		public PacketKeys GetInitialSendKeys() {
			return initialKeys;
		}

		public PacketKeys GetClientHandshakeKeys() {
			return clientHandshakeKeys;
		}

		public PacketKeys GetServerHandshakeKeys() {
			return serverHandshakeKeys;
		}

		public PacketKeys GetClientFirstKeys() {
			return clientFirstKeys;
		}

		public PacketKeys GetServerFirstKeys() {
			return serverFirstKeys;
		}

		public PacketKeys GetClientNextKeys() {
			return clientNextKeys;
		}

		public PacketKeys GetServerNextKeys() {
			return serverNextKeys;
		}

		public string GetHostName() {
			return tls.GetServerName();
		}

		public void SetHostName(string e) {
			tls.SetPassword(e);
		}

		public string GetServerName() {
			return this.serverName;
		}

		public void SetServerName(string e) {
			this.serverName = e;
		}

		public void SetCipherSuites(string e) {
			this.cipherSuites = e;
		}

		public string GetCipherSuites() {
			return this.cipherSuites;
		}

		public TransportParameters GetTransportParameters() {
			return transportParameters;
		}

		public void SetTransportParameters(TransportParameters e) {
			this.transportParameters = e;
		}
		
		public int GetKeyPhase() { return keyPhase; }


		public bool IsKeyUpdating() {
			return keyUpdating;
		}

		public long GetKeyUpdatePacketNumber() {
			return keyUpdatePacketNumber;
		}
		
		public PacketKeys GetPreviousKeys() {
			return previousKeys;
		}
		
		public long GetKeyUpdateDeadline() {
			return keyUpdateDeadline;
		}
		
		public System.Collections.Hashtable GetTlsExtensions() {
			return tls.GetOptions();
		}
		
		public TransportParameters ParseTransportParameters() {
			byte[] e = tls.GetSessionTicketData();
			if (e == null) {
				return null;
			}
			TransportParameters o = new TransportParameters();
			o.Decode(e);
			return o;
		}

		/// <summary>
		/// Level 0 picks handshake keys, 1 first keys and 2 next keys. o picks this endpoint's own
		/// direction (client keys on a client) or the peer's. Any other level leaves by null, so e
		/// must be 0 to 2, and that level's keys must already exist.
		/// </summary>
		public void SetKeyPacketNumber(int e,bool o,long @as) {
			PacketKeys by = null;
			switch (e) {
				case 0: {
					if (o) {
						by = (connection.IsClient() ? GetClientHandshakeKeys() : GetServerHandshakeKeys());
					} else {
						by = (connection.IsClient() ? GetServerHandshakeKeys() : GetClientHandshakeKeys());
					}
				} break;
				case 1: {
					if (o) {
						by = (connection.IsClient() ? GetClientFirstKeys() : GetServerFirstKeys());
					} else {
						by = (connection.IsClient() ? GetServerFirstKeys() : GetClientFirstKeys());
					}
				} break;
				case 2: {
					if (o) {
						by = (connection.IsClient() ? GetClientNextKeys() : GetServerNextKeys());
					} else {
						by = (connection.IsClient() ? GetServerNextKeys() : GetClientNextKeys());
					}
				} break;
			}
			by.packetNumber = @as;
		}

		public bool HasFirstKeySecrets() {
			return tls.GetClientHandshakeSecret() != null && tls.GetServerHandshakeSecret() != null;
		}

		public bool HasNextKeySecrets() {
			return tls.GetClientTrafficSecret() != null && tls.GetServerTrafficSecret() != null;
		}
		
		public Certificate2 GetPeerCertificate() {
			return peerCertificate;
		}

		public Certificate2 GetExpectedCertificate() {
			return expectedCertificate;
		}

		public void SetExpectedCertificate(Certificate2 e) {
			expectedCertificate = e;
		}
		
		public Certificate2 GetLocalCertificate() {
			return localCertificate;
		}
		
		public void SetLocalCertificate(Certificate2 e) {
			localCertificate = e;
		}
		
		public bool IsCertVerificationSkipped() {
			return skipCertVerification;
		}
		
		public void SetCertVerificationSkipped(bool e) {
			this.skipCertVerification = e;
		}

		public void DeriveInitialKeys() {
			byte[] e = tls.GetUnsetBytes();
			initialKeys = PacketKeys.CreateKeys(e, null, GetQuicVersion());
		}

		/// <summary>
		/// Keys come from e and the version's initial salt, expanded with the client and server
		/// labels into 32-byte secrets. Work is skipped while ByteBuffer2._j1F(e, lastConnectionId)
		/// holds. New keys clear the first and next pairs so they are derived again, and an
		/// exception is swallowed before lastConnectionId changes, so a later call retries.
		/// </summary>
		public void DeriveHandshakeKeys(byte[] e) {
			if (!ByteBuffer2._j1F(e, lastConnectionId)) {
				try {
					byte[] o = ((GetQuicVersion() == 1798521807L) ? InitialSaltV2 : InitialSaltV1);
					byte[] @as = CipherSuiteNames._j1i(3, o, e);
					byte[] by = PacketKeys.HkdfExpandLabel(3, @as, "client in", 32);
					byte[] ce = PacketKeys.HkdfExpandLabel(3, @as, "server in", 32);
					clientHandshakeKeys = PacketKeys.CreateKeys(by, null, GetQuicVersion());
					serverHandshakeKeys = PacketKeys.CreateKeys(ce, null, GetQuicVersion());
					lastConnectionId = e;
					clientFirstKeys = null;
					serverFirstKeys = null;
					clientNextKeys = null;
					serverNextKeys = null;
				} catch (System.Exception) {}
			}
		}

		/// <summary>
		/// Derived once under the negotiated suite; the null check keeps later calls from replacing
		/// the keys until DeriveHandshakeKeys or Reset clears them.
		/// </summary>
		public void DeriveFirstKeys() {
			if (clientFirstKeys == null) {
				clientFirstKeys = PacketKeys.CreateKeys(tls.GetClientHandshakeSecret(), tls.GetCurrentCipherSuite(), GetQuicVersion());
				serverFirstKeys = PacketKeys.CreateKeys(tls.GetServerHandshakeSecret(), tls.GetCurrentCipherSuite(), GetQuicVersion());
			}
		}

		public void DeriveNextKeys() {
			if (clientNextKeys == null) {
				clientNextKeys = PacketKeys.CreateKeys(tls.GetClientTrafficSecret(), tls.GetCurrentCipherSuite(), GetQuicVersion());
				serverNextKeys = PacketKeys.CreateKeys(tls.GetServerTrafficSecret(), tls.GetCurrentCipherSuite(), GetQuicVersion());
			}
		}

		public void ProcessHandshakeData(byte[] e) {
			try {
				tls.ProcessRawBytes(e);
			} catch (System.Exception o) {
				throw new NativeException(o);
			}
		}

		/// <summary>
		/// Settings are applied while state is 1, so TLS output produced during setup lands in
		/// handshakeBuffer through SendData; that buffer is returned and cleared. State 2 then
		/// forwards later output straight to the connection. When _jEb(cipherSuites) holds, the
		/// three listed suites are offered, and any exception yields null.
		/// </summary>
		public byte[] BuildClientHello(TransportParameters e) {
			try {
				state = 1;
				tls = new TlsConnection(clientMode, 0);
				tls.SetPassword(connection._oDc());
				tls.SetTag(this);
				tls.SetBufferOutput(true);
				tls.SetTimeoutValue(12288);
				tls.SetUser(StringUtil._jEb(cipherSuites) ? "TLS_AES_128_GCM_SHA256;TLS_AES_256_GCM_SHA384;TLS_CHACHA20_POLY1305_SHA256" : cipherSuites);
				tls.SetTls13Groups("ecdhe_x25519,ecdhe_secp256r1,ecdhe_secp384r1,ecdhe_secp521r1");
				tls.SetApplicationProtocols(serverName);
				tls.SetSessionTicketData(e.Encode());
				tls.SetCallback(this);
				byte[] @as = handshakeBuffer._abG();
				handshakeBuffer._3vf();
				state = 2;
				return @as;
			} catch (System.Exception) {
				return null;
			}
		}

		/// <summary>
		/// The buffer holds e's length written by _YEB, then e, then o. AES-128 is keyed with the
		/// version's retry key and nonce, the buffer goes to _MD and an empty payload goes through
		/// _jLH. Failure returns an empty array.
		/// </summary>
		public byte[] ComputeRetryIntegrityTag(byte[] e,byte[] o) {
			try {
				FrameBuffer @as = new FrameBuffer();
				@as._YEB(e.Length);
				@as._7ph(e);
				@as._7ph(o);
				CipherSuiteNames @do = PacketKeys.CreateAes128Cipher();
				byte[] by = ((GetQuicVersion() == 1798521807L) ? RetryKeyV2 : RetryKeyV1);
				byte[] ce = ((GetQuicVersion() == 1798521807L) ? RetryNonceV2 : RetryNonceV1);
				@do._uoD(by, ByteConstants._yQc);
				@do._MD(ce, @as._u7I(), null);
				return @do._jLH(ByteConstants._yQc);
			} catch (System.Exception) {
				return ByteConstants._yQc;
			}
		}

		/// <summary>
		/// Both directions move to the next generation; only the old server keys are kept, in
		/// previousKeys, until EndKeyUpdate.
		/// </summary>
		public void UpdateKeys() {
			clientNextKeys = PacketKeys.CreateNextKeys(clientNextKeys);
			previousKeys = serverNextKeys;
			serverNextKeys = PacketKeys.CreateNextKeys(serverNextKeys);
		}

		/// <summary>
		/// Only one update may be in progress. The deadline is _Ykc() plus _VXf(0) of the
		/// connection's RTT object, and EndKeyUpdate undoes every field set here except keyPhase.
		/// </summary>
		public void StartKeyUpdate(long e,int o) {
			if (keyUpdating) {
				throw new NativeException("startKeyUpdating: IsKeyUpdating is true");
			}
			keyUpdating = true;
			this.keyUpdateDeadline = Asn1Support.ArrayUtil._Ykc() + connection.GetRtt()._VXf(0);
			this.keyUpdatePacketNumber = e;
			this.keyPhase = o;
			connection.LogVerbose("KeyUpdate Start: PktNum(" + e.ToString() + "), KeyPhase(" + o.ToString() + ")");
		}

		public void EndKeyUpdate() {
			if (!keyUpdating) {
				throw new NativeException("endKeyUpdating: IsKeyUpdating is false");
			}
			keyUpdating = false;
			this.keyUpdateDeadline = 0;
			this.keyUpdatePacketNumber = -1;
			this.previousKeys = null;
			connection.LogVerbose("KeyUpdate End");
		}

		/// <summary>
		/// serverName, cipherSuites, the expected and local certificates and the skip flag survive
		/// a reset; everything derived from the handshake is dropped.
		/// </summary>
		public void Reset() {
			pendingInput = ByteConstants._yQc;
			pendingOutput = ByteConstants._yQc;
			transportParameters = null;
			tls = null;
			handshakeBuffer._3vf();
			secondaryBuffer._3vf();
			state = 0;
			initialKeys = null;
			clientHandshakeKeys = null;
			serverHandshakeKeys = null;
			clientFirstKeys = null;
			serverFirstKeys = null;
			clientNextKeys = null;
			serverNextKeys = null;
			lastConnectionId = ByteConstants._yQc;
			this.keyUpdating = false;
			this.keyPhase = 0;
			this.keyUpdateDeadline = 0;
			this.previousKeys = null;
			this.keyUpdatePacketNumber = -1;
			this.peerCertificate = null;
		}

		public int ReceiveData(byte[] e,int o,int @as) {
			return 0;
		}

		/// <summary>
		/// In state 2 each TLS output goes to connection.AdvanceHandshake at once; before that it
		/// collects in handshakeBuffer for BuildClientHello.
		/// </summary>
		public void SendData(byte[] e,int o,int @as,int by,int ce) {
			if (state == 2) {
				connection.AdvanceHandshake(e);
			} else {
				handshakeBuffer._j6j(e);
			}
		}

		public void SendBuffer(byte[] e) {}
		public void SetHandler(NativeException e) {}

		public void Connect() {
			connection.OnHandshakeComplete();
		}

		public void SetBlocking(bool e) {}
		public void Disconnect() {}

		public void FireSSLStatus(string message)
		{
			connection.OnHandshakeNotice(message);
		}

		/// <summary>
		/// accept is a one-element in/out flag, and skipping verification accepts outright.
		/// Otherwise, with an expected certificate whose key bytes are non-empty and no earlier
		/// acceptance, acceptance follows _zOC on those bytes or their _4x match with the presented
		/// key. The presented certificate is stored and the connection decides last.
		/// </summary>
		public void FireSSLServerAuthentication(byte[] certEncoded,string certSubject,string certIssuer,string status,
bool[] accept)
		{
			Certificate2 p =  new Certificate2(certEncoded);
			if (this.skipCertVerification)
			{
				accept[0] = true;
			}
			else {
				if (expectedCertificate != null)
				{
					byte[] t = expectedCertificate.GetKeyBytes();
					if (!accept[0] && t.Length != 0)
					{
						if (StringUtil._zOC(t, BitLength._Exd))
							accept[0] = true;
						else
							accept[0] = StringUtil._4x(t, p.GetKeyBytes());
					}
				}
			}
			this.peerCertificate = p;
			connection.OnSecureDataReceived(certEncoded, certSubject, certIssuer, status, accept);
		}

		/// <summary>
		/// The V2 arrays are used when the version is 1798521807 and the V1 arrays otherwise.
		/// </summary>
		public	static byte[] RetryKeyV1	=	new byte[16];
		public	static byte[] RetryNonceV1	=	new byte[] {70,21,153,211,93,99,43,242,35,152,37,187};
		public	static byte[] InitialSaltV1	=	new byte[20];
		public	static byte[] RetryKeyV2	=	new byte[16];
		public	static byte[] RetryNonceV2	=	new byte[] {216,105,105,188,45,124,109,153,144,239,176,74};
		public	static byte[] InitialSaltV2	=	new byte[20];
		/// <summary>
		/// These callbacks pass their arguments to the connection unchanged; the two-argument
		/// FireSSLStatus goes to OnTicketReceived, unlike the one-argument form.
		/// </summary>
		public		void	FireSSLClientAuthentication(string connectionId, byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {			connection.OnSecureDataSent(connectionId, certEncoded, certSubject, certIssuer, status, accept); }
		public		void	FireSSLStatus(string connectionId, string message) {			connection.OnTicketReceived(connectionId, message); }
		public		void	FireSSLConnectionRequest(string connectionId, string supportedCipherSuites, string supportedSignatureAlgs, int[] certStoreType, string[] certStore, string[] certPassword, string[] certSubject) {			connection.OnTlsInfo(connectionId, supportedCipherSuites, supportedSignatureAlgs, certStoreType, certStore, certPassword, certSubject); }
	}
}
