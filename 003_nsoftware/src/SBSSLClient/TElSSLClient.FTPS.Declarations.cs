// Written from its callers: the SSL engine client's members the FTPS client (SBSimpleFTPS) names; the engine is
// in no file of the repo. Disabled (Enabled = false) it passes plain FTP channels through unchanged (Open/Resume make it
// active at once; data goes through OnSend/OnReceive/OnData). Enabled (the default), Open runs TLS over BouncyCastle's
// client protocol in its non-blocking form, carried by the same events (as the simple SSL client runs it over the socket).
// The cipher-suite, curve and option settings are held; BouncyCastle offers its defaults (the negotiated suite is named from
// SBSSLConstants' table). Renegotiation and
// heartbeat-style empty records raise "unsupported". Until Open has started a session, SendData/DataAvailable/Close
// raise as the declaration always did.
namespace SBSSLClient
{
	public delegate void TSBRenegotiationRequestEvent(object Sender, ref bool Allow);

	public partial class TElSSLClient
	{
		public bool Enabled = true;
		public int Options;
		public short Versions = 0x3c;
		public bool AutoValidateCertificates = true;
		public bool UseExtendedMasterSecret;
		public SBSSLCommon.TSBRenegotiationAttackPreventionMode RenegotiationAttackPreventionMode;
		public SBCustomCertStorage.TElCustomCertStorage CertStorage;
		public string SRPUserName = "";
		public string SRPPassword = "";
		public short CompressionAlgorithm;
		public readonly SBSSLCommon.TElCustomSSLExtensions PeerExtensions = new SBSSLCommon.TElCustomSSLExtensions();
		readonly bool[] FCipherSuites = new bool[256];
		readonly int[] FCipherSuitePriorities = new int[256];
		readonly System.Collections.Generic.Dictionary<int, bool> FECCurves = new System.Collections.Generic.Dictionary<int, bool>();
		public SBSSLCommon.TSBSSLPredefinedConfiguration Configuration;
		readonly bool[] FCompressionAlgorithms = new bool[256];
		protected internal bool FActive;
		protected internal object FOwner;

		public event SBUtils.TSBSendEvent OnSend;
		public event SBUtils.TSBReceiveEvent OnReceive;
		public event SBUtils.TSBOpenConnectionEvent OnOpenConnection;
		public event SBUtils.TSBCloseConnectionEvent OnCloseConnection;
		public event SBUtils.TSBErrorEvent OnError;
		public event SBSSLCommon.TSBExtensionsPreparedEvent OnExtensionsPrepared;
		public event TSBRenegotiationRequestEvent OnRenegotiationRequest;

		public TElSSLClient()
		{
		}

		public TElSSLClient(object Owner)
		{
			FOwner = Owner;
		}

		public bool Active { get { return FActive; } }

		public bool this[short Index] { get { return FCipherSuites[Index]; } set { FCipherSuites[Index] = value; } }
		public int get_CipherSuitePriorities(short Index) { return FCipherSuitePriorities[Index]; }
		public void set_CipherSuitePriorities(short Index, int value) { FCipherSuitePriorities[Index] = value; }
		public bool get_ECCurves(int Index) { bool v; return FECCurves.TryGetValue(Index, out v) && v; }
		public void set_ECCurves(int Index, bool value) { FECCurves[Index] = value; }
		public bool get_CompressionAlgorithms(short Index) { return FCompressionAlgorithms[Index]; }
		public void set_CompressionAlgorithms(short Index, bool value) { FCompressionAlgorithms[Index] = value; }

		public void Configure(SBSSLCommon.TSBSSLPredefinedConfiguration Configuration)
		{
			this.Configuration = Configuration;
		}

		static void Unsupported()
		{
			throw new System.NotSupportedException("The SSL engine is not in the build");
		}

		// The TLS session of the enabled mode: BouncyCastle's client protocol in its non-blocking form; the records go out
		// through OnSend and come in through OnReceive, the application data is handed on through OnData.
		protected internal Org.BouncyCastle.Tls.TlsClientProtocol FProtocol;
		protected internal bool FHandshakeDone;

		/// <summary>Enabled: starts the TLS handshake (the client hello goes out through OnSend; Active once the server's
		/// answer has come in through DataAvailable). Disabled: the connection is plain and Active at once.</summary>
		public virtual void Open()
		{
			if (Enabled)
			{
				FHandshakeDone = false;
				FProtocol = new Org.BouncyCastle.Tls.TlsClientProtocol();
				try
				{
					FProtocol.Connect(new Peer(this));
				}
				catch (System.IO.IOException E)
				{
					Fail(E);
					return;
				}
				Flush();
				return;
			}
			FActive = true;
			if (OnOpenConnection != null)
				OnOpenConnection(this);
		}

		public void Resume()
		{
			Open();
		}

		// Shares the other client's session for resumption: BouncyCastle keeps the session inside its own client, so each
		// connection negotiates in full.
		public void Join(TElSSLClient Client)
		{
		}

		public void RenegotiateCiphers()
		{
			Unsupported();
		}

		public void SendEmptyDataPacket()
		{
			Unsupported();
		}

		void Flush()
		{
			int n;
			while ((FProtocol != null) && ((n = FProtocol.GetAvailableOutputBytes()) > 0))
			{
				byte[] buf = new byte[n];
				FProtocol.ReadOutput(buf, 0, n);
				if (OnSend != null)
					OnSend(this, buf);
			}
		}

		void Fail(System.Exception E)
		{
			Org.BouncyCastle.Tls.TlsFatalAlert alert = E as Org.BouncyCastle.Tls.TlsFatalAlert;
			int code = alert != null ? alert.AlertDescription : 80;
			try
			{
				Flush();
			}
			catch (System.Exception)
			{
			}
			FProtocol = null;
			bool wasActive = FActive;
			FActive = false;
			if (OnError != null)
				OnError(this, code, true, false);
			if (wasActive && OnCloseConnection != null)
				OnCloseConnection(this, SBUtils.TSBCloseReason.crError);
		}

		bool SendPlain(byte[] Buffer)
		{
			if (Enabled)
			{
				if (FProtocol == null)
					return false;
				try
				{
					FProtocol.WriteApplicationData(Buffer, 0, Buffer.Length);
					Flush();
				}
				catch (System.IO.IOException E)
				{
					Fail(E);
				}
				return true;
			}
			if (OnSend != null)
				OnSend(this, Buffer);
			return true;
		}

		bool ReceivePlain()
		{
			if (Enabled && (FProtocol == null))
				return false;
			byte[] buf = new byte[16384];
			int written = 0;
			if (OnReceive != null)
				OnReceive(this, ref buf, buf.Length, out written);
			if (!Enabled)
			{
				if (written > 0 && FOnData != null)
				{
					byte[] data = new byte[written];
					System.Array.Copy(buf, data, written);
					FOnData(this, data);
				}
				return true;
			}
			if (written <= 0)
				return true;
			try
			{
				FProtocol.OfferInput(buf, 0, written);
				Flush();
			}
			catch (System.IO.IOException E)
			{
				Fail(E);
				return true;
			}
			if (FHandshakeDone && !FActive)
			{
				FActive = true;
				if (OnOpenConnection != null)
					OnOpenConnection(this);
			}
			int n;
			while ((FProtocol != null) && ((n = FProtocol.GetAvailableInputBytes()) > 0))
			{
				byte[] data = new byte[n];
				FProtocol.ReadInput(data, 0, n);
				if (FOnData != null)
					FOnData(this, data);
			}
			if ((FProtocol != null) && FProtocol.IsClosed)
			{
				FProtocol = null;
				FActive = false;
				if (OnCloseConnection != null)
					OnCloseConnection(this, SBUtils.TSBCloseReason.crClose);
			}
			return true;
		}

		bool ClosePlain(bool Silent)
		{
			if (Enabled)
			{
				if (FProtocol == null)
					return false;
				if (!Silent)
				{
					try
					{
						FProtocol.Close();
						Flush();
					}
					catch (System.IO.IOException)
					{
					}
				}
				FProtocol = null;
			}
			bool wasActive = FActive;
			FActive = false;
			if (wasActive && OnCloseConnection != null)
				OnCloseConnection(this, SBUtils.TSBCloseReason.crClose);
			return true;
		}

		class Peer : Org.BouncyCastle.Tls.DefaultTlsClient
		{
			readonly TElSSLClient FOwner;

			public Peer(TElSSLClient Owner) : base(new Org.BouncyCastle.Tls.Crypto.Impl.BC.BcTlsCrypto(new Org.BouncyCastle.Security.SecureRandom()))
			{
				FOwner = Owner;
			}

			/// <summary>The client hello names the host the FTPS client put in the server_name extension.</summary>
			public override System.Collections.Generic.IDictionary<int, byte[]> GetClientExtensions()
			{
				System.Collections.Generic.IDictionary<int, byte[]> extensions = base.GetClientExtensions();
				SBSSLCommon.TElServerNameSSLExtension sni = FOwner.Extensions.ServerName;
				if (sni.Enabled && (sni.Count > 0))
					extensions[sni.ExtensionType] = sni.ExtensionData;
				return extensions;
			}

			public override Org.BouncyCastle.Tls.TlsAuthentication GetAuthentication()
			{
				return new Authentication(FOwner);
			}

			public override void NotifyHandshakeComplete()
			{
				base.NotifyHandshakeComplete();
				SBSSLCommon.TElSSLConnectionInfo info = FOwner.ConnectionInfo;
				Org.BouncyCastle.Tls.ProtocolVersion v = m_context.ServerVersion;
				info.Version = (short)(v.Equals(Org.BouncyCastle.Tls.ProtocolVersion.TLSv13) ? 32 : v.Equals(Org.BouncyCastle.Tls.ProtocolVersion.TLSv12) ? 16 : v.Equals(Org.BouncyCastle.Tls.ProtocolVersion.TLSv11) ? 8 : 4);
				FOwner.CurrentVersion = info.Version;
				info.SessionID = m_context.SecurityParameters.SessionID;
				FOwner.SessionID = info.SessionID;
				FOwner.CipherSuite = SBSSLConstants.__Global.CipherSuiteOfIANACode(m_context.SecurityParameters.CipherSuite);
				info.CiphersuiteName = SBSSLConstants.__Global.SSLCipherSuiteNames[FOwner.CipherSuite];
				info.ConnectionEstablished = true;
				info.SecureConnection = true;
				info.ServerAuthenticated = true;
				FOwner.FHandshakeDone = true;
			}
		}

		/// <summary>The server certificate goes to OnCertificateValidate; unless the handler answers cvOk the handshake is
		/// refused (bad_certificate).</summary>
		class Authentication : Org.BouncyCastle.Tls.TlsAuthentication
		{
			readonly TElSSLClient FOwner;

			public Authentication(TElSSLClient Owner)
			{
				FOwner = Owner;
			}

			public void NotifyServerCertificate(Org.BouncyCastle.Tls.TlsServerCertificate ServerCertificate)
			{
				SBX509.TElX509Certificate cert = new SBX509.TElX509Certificate();
				cert.LoadFromBuffer(ServerCertificate.Certificate.GetCertificateAt(0).GetEncoded());
				SBX509.TSBCertificateValidity validity = SBX509.TSBCertificateValidity.cvInvalid;
				int reason = 0;
				if (FOwner.OnCertificateValidate != null)
					FOwner.OnCertificateValidate(FOwner, cert, ref validity, ref reason);
				if (validity != SBX509.TSBCertificateValidity.cvOk)
					throw new Org.BouncyCastle.Tls.TlsFatalAlert(Org.BouncyCastle.Tls.AlertDescription.bad_certificate);
			}

			public Org.BouncyCastle.Tls.TlsCredentials GetClientCredentials(Org.BouncyCastle.Tls.CertificateRequest CertificateRequest)
			{
				return null;
			}
		}
	}
}
