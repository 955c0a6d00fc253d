// Absent from the first commit: the TLS server engine under the simple SSL server. The first-commit TElSSLServer
// partials (TElSSLServer*.cs, SBSSLServer.TLS1/TLS13.cs) rest on the absent TElSSLClass record layer and stay out, as the
// client's TElSSLClient does. Written from the callers (the first-commit TElSimpleSSLServerThread and Core/TlsServerHost.cs),
// as the simple SSL client is: the handshake and records run over BouncyCastle's TLS server protocol (TLS 1.0-1.3, the
// versions taken from Versions), in its non-blocking form, so the connection thread drives it as a transport: Open starts
// it, DataAvailable pulls the bytes OnReceive gives, and what the protocol writes goes out through OnSend. The server
// certificate is the CertStorage entry at ServerCertIndex (-1: the first with a private key); without one the handshake
// fails. Client certificates are requested when ClientAuthentication is on and handed to OnCertificateValidate. The client
// hello's extensions are read into PeerExtensions (OnExtensionsReceived), OnExtensionsPrepared fires before the server hello.
// The other settings (suites, curves, options, PSK/SRP, session pool, remote signing, the server's own extension set) are
// held, not applied; keep-alives are not sent (no heartbeat), key-material export raises "not supported".
using System;
using System.Collections.Generic;
using System.IO;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tls;
using Org.BouncyCastle.Tls.Crypto;
using Org.BouncyCastle.Tls.Crypto.Impl.BC;
using SBBaseClasses;
using SBCustomCertStorage;
using SBSSLCommon;
using SBUtils;
using SBX509;

namespace SBSSLServer
{
	public enum TSBAuthenticationLevel
	{
		alRequestCert,
		alRequireCert
	}

	public delegate void TSBServerKeyNeededEvent(object Sender, byte[] Identity, ref byte[] Key, ref int CipherSuite);
	public delegate bool TSBServerSrpDbNeededEvent(object Sender, string UserName, ref byte[] N, ref byte[] G, ref byte[] S, ref byte[] V);
	public delegate void TSBCertificateURLsEvent(object Sender, TElClientCertURLsSSLExtension URLs, TElMemoryCertStorage Certificates);
	public delegate void TSBSimpleSSLServerDataEvent(object Sender, long ConnectionId, byte[] Data);
	public delegate void TSBSimpleSSLServerRemoteSignEvent(object Sender, long ConnectionID, SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial, SBPublicKeyCrypto.TElPublicKeyCrypto Crypto, byte[] Hash, ref byte[] SignedHash);
	public delegate void TSBSimpleSSLServerRemoteDecryptEvent(object Sender, long ConnectionID, SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial, SBPublicKeyCrypto.TElPublicKeyCrypto Crypto, byte[] Data, ref byte[] DecryptedData);

	/// <summary>The SSL server unit's error (its unit is absent); EElSimpleSSLServerError passes every constructor on to it.</summary>
	public class EElSSLServerError : ESecureBlackboxError
	{
		public EElSSLServerError(string AMessage) : base(AMessage) { }
		public EElSSLServerError(int AErrorCode, string AMessage) : base(AErrorCode, AMessage) { }
		public EElSSLServerError(int AErrorCode, int ASupplErrorCode, string AMessage) : base(AErrorCode, ASupplErrorCode, AMessage) { }
		public EElSSLServerError(int AErrorCode, string AMessage, Exception InnerException) : base(AErrorCode, AMessage, InnerException) { }
		public EElSSLServerError(int AErrorCode, string AMessage, bool AInsertErrorCodeToMessage) : base(AErrorCode, AMessage, AInsertErrorCodeToMessage) { }
		public EElSSLServerError(int AErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElSSLServerError(int AErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, AMessageFormat, Param1) { }
		public EElSSLServerError(int AErrorCode, string AMessageFormat, string Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElSSLServerError(int AErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElSSLServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElSSLServerError(int AErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, AMessageFormat, Param1, Param2) { }
		public EElSSLServerError(int AErrorCode, string AMessageFormat, string Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		public EElSSLServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3) { }
		public EElSSLServerError(int AErrorCode, string AMessageFormat, int Param1, int Param2, int Param3, int Param4) : base(AErrorCode, AMessageFormat, Param1, Param2, Param3, Param4) { }
		public EElSSLServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		public EElSSLServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1) { }
		public EElSSLServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, int Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public EElSSLServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, int Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
		public EElSSLServerError(int AErrorCode, int ASupplErrorCode, string AMessageFormat, string Param1, string Param2) : base(AErrorCode, ASupplErrorCode, AMessageFormat, Param1, Param2) { }
	}

	public partial class TElSSLServer : TElTransportControlBase
	{
		protected internal TlsServerProtocol FProtocol;
		protected internal TlsContext FContext;
		readonly object FLock = new object();
		protected internal bool FActive;
		protected internal bool FOpened;
		protected internal bool FHandshakeDone;
		protected internal TElSSLConnectionInfo FConnectionInfo = new TElSSLConnectionInfo();
		protected internal TElServerSSLExtensions FExtensions = new TElServerSSLExtensions();
		protected internal TElCustomSSLExtensions FPeerExtensions = new TElCustomSSLExtensions();
		protected internal TElSSLRemoteSigningParams FRemoteSigningParams = new TElSSLRemoteSigningParams();
		bool[] FCipherSuites = new bool[256];
		int[] FCipherSuitePriorities = new int[256];
		bool[] FECCurves = new bool[32];
		bool[] FECPoints = new bool[3];

		public bool Enabled = true;
		public TElCustomCertStorage CertStorage;
		public TElCustomCertStorage ClientCertStorage;
		public short Versions = 16 | 32;
		public int Options;
		public TSBRenegotiationAttackPreventionMode RenegotiationAttackPreventionMode;
		public bool ClientAuthentication;
		public TSBAuthenticationLevel AuthenticationLevel;
		public bool ForceCertificateChain;
		public bool IgnoreServerNameExtension;
		public bool AllowPSKOnly;
		public bool ForceFullAuthWithPSK;
		public int SessionTicketLifetime;
		public object KeyStorage;
		public SBSessionPool.TElSessionPool SessionPool;
		public bool OnlyWithExtendedMasterSecret;
		public int ServerCertIndex = -1;
		public int ECCurveType;
		public object SRPCredentialStore;

		public event TSBServerSrpDbNeededEvent OnGetSrpDb;
		public event TSBSendEvent OnSend;
		public event TSBReceiveEvent OnReceive;
		public event TSBOpenConnectionEvent OnOpenConnection;
		public event TSBCloseConnectionEvent OnCloseConnection;
		public event TSBDataEvent OnData;
		public event TSBErrorEvent OnError;
		public event TSBCertificateValidateEvent OnCertificateValidate;
		public event TSBCiphersNegotiatedEvent OnCiphersNegotiated;
		public event TSBExtensionsReceivedEvent OnExtensionsReceived;
		public event TSBExtensionsPreparedEvent OnExtensionsPrepared;
		public event TSBServerKeyNeededEvent OnKeyNeeded;
		public event TSBRenegotiationStartEvent OnRenegotiationStart;
		public event TSBCertificateURLsEvent OnCertificateURLs;
		public event TSBSSLRemoteSignEvent OnRemoteSign;
		public event TSBSSLRemoteDecryptEvent OnRemoteDecrypt;

		public TElSSLConnectionInfo ConnectionInfo { get { return FConnectionInfo; } }
		public TElServerSSLExtensions Extensions { get { return FExtensions; } }
		/// <summary>The extensions the client's hello carried.</summary>
		public TElCustomSSLExtensions PeerExtensions { get { return FPeerExtensions; } }
		public TElSSLRemoteSigningParams RemoteSigningParams { get { return FRemoteSigningParams; } }

		public bool this[short Index] { get { return FCipherSuites[Index]; } set { FCipherSuites[Index] = value; } }
		public bool this[int Index] { get { return FECCurves[Index]; } set { FECCurves[Index] = value; } }

		public void set_CipherSuitePriorities(short Index, int Value)
		{
			FCipherSuitePriorities[Index] = Value;
		}

		public void set_ECPoints(int Index, bool Value)
		{
			FECPoints[Index] = Value;
		}

		public void Configure(TSBSSLPredefinedConfiguration Configuration)
		{
		}

		public override bool GetActive()
		{
			return FActive;
		}

		/// <summary>Starts the session; with Enabled off the connection is plain and open at once.</summary>
		public override void Open()
		{
			FActive = true;
			if (!Enabled)
			{
				FOpened = true;
				if (OnOpenConnection != null)
					OnOpenConnection(this);
				return;
			}
			FProtocol = new TlsServerProtocol();
			try
			{
				FProtocol.Accept(new Peer(this));
			}
			catch (IOException E)
			{
				Fail(E);
			}
		}

		public override void DataAvailable()
		{
			if (!FActive)
				return;
			byte[] Buffer = null;
			int Size;
			OnReceive(this, ref Buffer, 16384, out Size);
			if (Size <= 0)
			{
				Shut(FProtocol == null || FProtocol.IsClosed ? TSBCloseReason.crClose : TSBCloseReason.crError);
				return;
			}
			if (FProtocol == null)
			{
				Deliver(SBStrUtils.__Global.SBCopy(Buffer, 0, Size));
				return;
			}
			byte[] Data = null;
			bool Opened = false, Closed;
			// The protocol is driven under a lock (sends may come from other threads); the events fire after it.
			lock (FLock)
			{
				try
				{
					FProtocol.OfferInput(Buffer, 0, Size);
				}
				catch (IOException E)
				{
					Fail(E);
					return;
				}
				Flush();
				if (FHandshakeDone && !FOpened)
					FOpened = Opened = true;
				int Available = FProtocol.GetAvailableInputBytes();
				if (Available > 0)
				{
					Data = new byte[Available];
					FProtocol.ReadInput(Data, 0, Available);
				}
				Closed = FProtocol.IsClosed;
			}
			if (Opened && OnOpenConnection != null)
				OnOpenConnection(this);
			if (Data != null)
				Deliver(Data);
			if (Closed)
				Shut(TSBCloseReason.crClose);
		}

		void Deliver(byte[] Data)
		{
			if (OnData != null)
				OnData(this, Data);
		}

		/// <summary>Sends what the protocol has written.</summary>
		void Flush()
		{
			int Pending = FProtocol.GetAvailableOutputBytes();
			if (Pending > 0)
			{
				byte[] Output = new byte[Pending];
				FProtocol.ReadOutput(Output, 0, Pending);
				OnSend(this, Output);
			}
		}

		/// <summary>A failed handshake or record: the alert goes out, OnError tells the code (remote: the peer's alert).</summary>
		void Fail(IOException E)
		{
			try
			{
				Flush();
			}
			catch (Exception)
			{
			}
			int Code = E is TlsFatalAlert ? (E as TlsFatalAlert).AlertDescription : E is TlsFatalAlertReceived ? (E as TlsFatalAlertReceived).AlertDescription : AlertDescription.internal_error;
			if (OnError != null)
				OnError(this, Code, true, E is TlsFatalAlertReceived);
			Shut(TSBCloseReason.crError);
		}

		void Shut(TSBCloseReason Reason)
		{
			if (!FActive)
				return;
			FActive = false;
			FConnectionInfo.ConnectionEstablished = false;
			if (OnCloseConnection != null)
				OnCloseConnection(this, Reason);
		}

		public void SendData(byte[] Buffer, int StartIndex, int Size)
		{
			if (FProtocol == null)
			{
				OnSend(this, SBStrUtils.__Global.SBCopy(Buffer, StartIndex, Size));
				return;
			}
			lock (FLock)
			{
				FProtocol.WriteApplicationData(Buffer, StartIndex, Size);
				Flush();
			}
		}

		/// <summary>Keying material of the established session (RFC 5705/8446 exporter): BouncyCastle exports only while the
		/// handshake completes, so after it this raises "not supported".</summary>
		public byte[] GenerateExporter(byte[] Label, byte[] Context, int Length)
		{
			if (FProtocol == null || !FHandshakeDone)
				throw new EElSSLServerError("The connection is not established");
			try
			{
				return FContext.ExportKeyingMaterial(System.Text.Encoding.ASCII.GetString(Label), Context, Length);
			}
			catch (Exception E)
			{
				throw new EElSSLServerError(0, "Keying material export is not supported: " + E.Message, E);
			}
		}

		/// <summary>No heartbeat extension is offered by the written engine.</summary>
		public bool SendKeepAlive()
		{
			return false;
		}

		/// <summary>Ends the session: close_notify unless Silent.</summary>
		public override void Close(bool Silent)
		{
			if (FProtocol != null && !Silent && FActive && !FProtocol.IsClosed)
			{
				try
				{
					lock (FLock)
					{
						FProtocol.Close();
						Flush();
					}
				}
				catch (Exception)
				{
				}
			}
			Shut(TSBCloseReason.crClose);
		}

		/// <summary>The certificate the handshake presents: at ServerCertIndex, else the first with a private key.</summary>
		protected internal TElX509Certificate ServerCertificate()
		{
			if (CertStorage == null)
				return null;
			if (ServerCertIndex >= 0 && ServerCertIndex < CertStorage.Count)
				return CertStorage[ServerCertIndex];
			for (int i = 0; i < CertStorage.Count; i++)
				if (CertStorage[i].PrivateKeyExists)
					return CertStorage[i];
			return null;
		}

		class Peer : DefaultTlsServer
		{
			readonly TElSSLServer FOwner;

			public Peer(TElSSLServer Owner) : base(new BcTlsCrypto(new SecureRandom()))
			{
				FOwner = Owner;
			}

			protected override ProtocolVersion[] GetSupportedVersions()
			{
				List<ProtocolVersion> Result = new List<ProtocolVersion>();
				if ((FOwner.Versions & 32) != 0)
					Result.Add(ProtocolVersion.TLSv13);
				if ((FOwner.Versions & 16) != 0)
					Result.Add(ProtocolVersion.TLSv12);
				if ((FOwner.Versions & 8) != 0)
					Result.Add(ProtocolVersion.TLSv11);
				if ((FOwner.Versions & 4) != 0)
					Result.Add(ProtocolVersion.TLSv10);
				return Result.ToArray();
			}

			public override TlsCredentials GetCredentials()
			{
				TElX509Certificate Cert = FOwner.ServerCertificate();
				byte[] KeyData;
				if (Cert == null || !Cert.PrivateKeyExists || !Cert.SaveKeyToBuffer(out KeyData))
					return null;
				AsymmetricKeyParameter Key;
				try
				{
					Key = PrivateKeyFactory.CreateKey(KeyData);
				}
				catch (Exception)
				{
					RsaPrivateKeyStructure Rsa = RsaPrivateKeyStructure.GetInstance(KeyData);
					Key = new RsaPrivateCrtKeyParameters(Rsa.Modulus, Rsa.PublicExponent, Rsa.PrivateExponent, Rsa.Prime1, Rsa.Prime2, Rsa.Exponent1, Rsa.Exponent2, Rsa.Coefficient);
				}
				byte[] CertData;
				Cert.SaveToBuffer(out CertData);
				bool Tls13 = TlsUtilities.IsTlsV13(m_context);
				TlsCertificate Tc = Crypto.CreateCertificate(CertData);
				Certificate Chain = Tls13 ? new Certificate(TlsUtilities.EmptyBytes, new[] { new CertificateEntry(Tc, null) }) : new Certificate(new[] { Tc });
				// RSA key exchange (TLS_RSA_WITH_*): the server decrypts the client's premaster secret with the same key.
				if (TlsUtilities.GetKeyExchangeAlgorithm(m_context.SecurityParameters.CipherSuite) == KeyExchangeAlgorithm.RSA)
					return new BcDefaultTlsCredentialedDecryptor((BcTlsCrypto)Crypto, Chain, Key);
				short Signature = Key is ECPrivateKeyParameters ? SignatureAlgorithm.ecdsa : SignatureAlgorithm.rsa;
				foreach (SignatureAndHashAlgorithm Alg in m_context.SecurityParameters.ClientSigAlgs ?? new List<SignatureAndHashAlgorithm>())
				{
					bool Fits = Signature == SignatureAlgorithm.rsa
						? (Alg.Signature == SignatureAlgorithm.rsa_pss_rsae_sha256 || Alg.Signature == SignatureAlgorithm.rsa_pss_rsae_sha384 || Alg.Signature == SignatureAlgorithm.rsa_pss_rsae_sha512 || (!Tls13 && Alg.Signature == SignatureAlgorithm.rsa))
						: Alg.Signature == SignatureAlgorithm.ecdsa;
					if (Fits && (!Tls13 || Alg.Hash != HashAlgorithm.sha1))
						return new BcDefaultTlsCredentialedSigner(new TlsCryptoParameters(m_context), (BcTlsCrypto)Crypto, Key, Chain, Alg);
				}
				// Before TLS 1.2 (and DTLS 1.2) the client names no signature algorithms: the version's own signature is used.
				if (!TlsUtilities.IsTlsV12(m_context))
					return new BcDefaultTlsCredentialedSigner(new TlsCryptoParameters(m_context), (BcTlsCrypto)Crypto, Key, Chain, null);
				return null;
			}

			/// <summary>The client's hello extensions go to PeerExtensions, then OnExtensionsReceived.</summary>
			public override void ProcessClientExtensions(IDictionary<int, byte[]> ClientExtensions)
			{
				base.ProcessClientExtensions(ClientExtensions);
				if (ClientExtensions != null)
					FOwner.FPeerExtensions.LoadReceived(ClientExtensions);
				if (FOwner.OnExtensionsReceived != null)
					FOwner.OnExtensionsReceived(FOwner, TSBSSLExtensionDisposition.tedClientHello);
			}

			public override IDictionary<int, byte[]> GetServerExtensions()
			{
				if (FOwner.OnExtensionsPrepared != null)
					FOwner.OnExtensionsPrepared(FOwner, TSBSSLExtensionDisposition.tedServerHello);
				return base.GetServerExtensions();
			}

			public override CertificateRequest GetCertificateRequest()
			{
				if (!FOwner.ClientAuthentication)
					return null;
				IList<SignatureAndHashAlgorithm> Algs = TlsUtilities.GetDefaultSupportedSignatureAlgorithms(m_context);
				if (TlsUtilities.IsTlsV13(m_context))
					return new CertificateRequest(TlsUtilities.EmptyBytes, Algs, null, null);
				return new CertificateRequest(new short[] { ClientCertificateType.rsa_sign, ClientCertificateType.ecdsa_sign }, Algs, null);
			}

			/// <summary>Each client certificate goes to OnCertificateValidate; anything but cvOk ends the handshake.</summary>
			public override void NotifyClientCertificate(Certificate ClientCertificate)
			{
				if (ClientCertificate == null || ClientCertificate.IsEmpty)
				{
					if (FOwner.AuthenticationLevel == TSBAuthenticationLevel.alRequireCert)
						throw new TlsFatalAlert(AlertDescription.certificate_required);
					return;
				}
				for (int i = 0; i < ClientCertificate.Length; i++)
				{
					TElX509Certificate Cert = new TElX509Certificate();
					Cert.LoadFromBuffer(ClientCertificate.GetCertificateAt(i).GetEncoded());
					TSBCertificateValidity Validity = TSBCertificateValidity.cvInvalid;
					int Reason = 0;
					if (FOwner.OnCertificateValidate != null)
						FOwner.OnCertificateValidate(FOwner, Cert, ref Validity, ref Reason);
					if (Validity != TSBCertificateValidity.cvOk)
						throw new TlsFatalAlert(AlertDescription.bad_certificate);
				}
				FOwner.FConnectionInfo.ClientAuthenticated = true;
			}

			/// <summary>The session's outcome in the connection info (version as the unit's flag: 4 TLS 1.0 .. 32 TLS 1.3).</summary>
			public override void NotifyHandshakeComplete()
			{
				base.NotifyHandshakeComplete();
				TElSSLConnectionInfo Info = FOwner.FConnectionInfo;
				ProtocolVersion V = m_context.ServerVersion;
				Info.Version = (short)(V.Equals(ProtocolVersion.TLSv13) ? 32 : V.Equals(ProtocolVersion.TLSv12) ? 16 : V.Equals(ProtocolVersion.TLSv11) ? 8 : 4);
				Info.SessionID = m_context.SecurityParameters.SessionID;
				Info.CiphersuiteName = SBSSLConstants.__Global.SSLCipherSuiteNames[SBSSLConstants.__Global.CipherSuiteOfIANACode(m_context.SecurityParameters.CipherSuite)];
				Info.ResumedSession = m_context.SecurityParameters.IsResumedSession;
				Info.ConnectionEstablished = true;
				Info.SecureConnection = true;
				Info.ServerAuthenticated = true;
				FOwner.FContext = m_context;
				FOwner.FHandshakeDone = true;
			}
		}
	}

}

namespace SBSSLCommon
{
	public delegate void TSBRenegotiationStartEvent(object Sender, bool Safe, ref bool Allow);

	/// <summary>An extension set of a hello (the engine unit holding it is absent). The peer's set is read from its hello
	/// (the extensions with a parser here); the server's own set is held: the written engine sends BouncyCastle's defaults.</summary>
	public partial class TElCustomSSLExtensions
	{
		public TElServerNameSSLExtension ServerName { get; } = new TElServerNameSSLExtension();
		public TElECPointsSSLExtension ECPoints { get; } = new TElECPointsSSLExtension();
		public TElECCurvesSSLExtension ECCurves { get; } = new TElECCurvesSSLExtension();
		public TElRenegotiationInfoSSLExtension RenegotiationInfo { get; } = new TElRenegotiationInfoSSLExtension();
		public TElMaxFragmentLengthSSLExtension MaxFragmentLength { get; } = new TElMaxFragmentLengthSSLExtension();
		public TElPreSharedKeySSLExtension PreSharedKey { get; } = new TElPreSharedKeySSLExtension();
		public TElServerKeyShareSSLExtension KeyShare { get; } = new TElServerKeyShareSSLExtension();
		public TElPSKExchangeModesSSLExtension PSKExchangeModes { get; } = new TElPSKExchangeModesSSLExtension();
		public TElCertificateAuthoritiesSSLExtension CertificateAuthorities { get; } = new TElCertificateAuthoritiesSSLExtension();
		public TElCertificateStatusSSLExtension CertificateStatus { get; } = new TElCertificateStatusSSLExtension();
		public TElTruncatedHMACSSLExtension TruncatedHMAC { get; } = new TElTruncatedHMACSSLExtension();
		public TElCertHashTypesSSLExtension CertHashTypes { get; } = new TElCertHashTypesSSLExtension();
		public TElHeartbeatHelloSSLExtension Heartbeat { get; } = new TElHeartbeatHelloSSLExtension();
		public TElSignatureAlgorithmsSSLExtension SignatureAlgorithms { get; } = new TElSignatureAlgorithmsSSLExtension();
		public TElSRPSSLExtension SRP { get; } = new TElSRPSSLExtension();
		public TElExtendedMasterSecretSSLExtension ExtendedMasterSecret { get; } = new TElExtendedMasterSecretSSLExtension();
		public TElSupportedVersionsSSLExtension SupportedVersions { get; } = new TElSupportedVersionsSSLExtension();
		public TElCookieSSLExtension Cookie { get; } = new TElCookieSSLExtension();
		public TElAppLayerProtocolNegotiationSSLExtension AppLayerProtocolNegotiation { get; } = new TElAppLayerProtocolNegotiationSSLExtension();
		public TElOIDFiltersSSLExtension OIDFilters { get; } = new TElOIDFiltersSSLExtension();
		public TElUseSRTPSSLExtension UseSRTP { get; } = new TElUseSRTPSSLExtension();
		public bool StatelessTLS;

		TElCustomSSLExtension[] All()
		{
			return new TElCustomSSLExtension[] { ServerName, ECPoints, ECCurves, RenegotiationInfo, MaxFragmentLength, PreSharedKey, KeyShare, PSKExchangeModes,
				CertificateAuthorities, CertificateStatus, TruncatedHMAC, CertHashTypes, Heartbeat, SignatureAlgorithms, SRP, ExtendedMasterSecret,
				SupportedVersions, Cookie, AppLayerProtocolNegotiation, OIDFilters, UseSRTP };
		}

		public virtual void Assign(TElCustomSSLExtensions Source)
		{
			TElCustomSSLExtension[] Mine = All(), Theirs = Source.All();
			for (int i = 0; i < Mine.Length; i++)
				Mine[i].Assign(Theirs[i]);
			StatelessTLS = Source.StatelessTLS;
		}

		/// <summary>Marks each extension the hello carried as enabled; those the classes read are loaded, and the host names
		/// of server_name (RFC 6066: a 2-byte list length, then type 0, a 2-byte length and the name) are added.</summary>
		public void LoadReceived(IDictionary<int, byte[]> Received)
		{
			TElCustomSSLExtension[] Readable = { ECPoints, RenegotiationInfo, MaxFragmentLength, PSKExchangeModes, SupportedVersions, TruncatedHMAC,
				CertHashTypes, Heartbeat, SRP, ExtendedMasterSecret };
			foreach (TElCustomSSLExtension Extension in All())
			{
				byte[] Data;
				if (!Received.TryGetValue(Extension.ExtensionType, out Data))
					continue;
				if (Array.IndexOf(Readable, Extension) >= 0)
					Extension.ExtensionData = Data;
				Extension.Enabled = true;
			}
			byte[] Names;
			if (Received.TryGetValue(ServerName.ExtensionType, out Names))
				for (int p = 2; p + 3 <= Names.Length; p += 3 + (Names[p + 1] << 8 | Names[p + 2]))
					if (Names[p] == 0)
						ServerName[ServerName.Add()].Name = System.Text.Encoding.UTF8.GetString(Names, p + 3, Names[p + 1] << 8 | Names[p + 2]);
		}
	}

	public partial class TElServerSSLExtensions : TElCustomSSLExtensions
	{
		public bool StrictCertRequest;

		public override void Assign(TElCustomSSLExtensions Source)
		{
			base.Assign(Source);
			if (Source is TElServerSSLExtensions)
			{
				StrictCertRequest = (Source as TElServerSSLExtensions).StrictCertRequest;
				PSKIdentityHint = (Source as TElServerSSLExtensions).PSKIdentityHint;
			}
		}
	}
}
