// Written for the DTLS client engine (additive to the declared TElSSLClient): what SBDTLSClient.TElDTLSClient,
// which derives from it, needs of it. The events are raised through these members (an event can be raised only in the
// class declaring it). The DTLS handshake runs BouncyCastle's client peer below: the server certificate goes to
// OnCertificateValidate (unless the handler answers cvOk the handshake is refused, bad_certificate), the versions offered
// follow the unit's flags (4 and 8, TLS 1.0/1.1: DTLS 1.0; 16, TLS 1.2: DTLS 1.2), the server hello's extensions go to
// PeerExtensions (OnExtensionsReceived), the session's outcome to ConnectionInfo (version 4 for DTLS 1.0, 16 for DTLS 1.2).
// The cipher-suite, curve, SRTP and option settings are held: BouncyCastle offers its defaults.
using System.Collections.Generic;
using Org.BouncyCastle.Tls;
using Org.BouncyCastle.Tls.Crypto.Impl.BC;
using Org.BouncyCastle.Security;
using SBSSLCommon;
using SBUtils;
using SBX509;

namespace SBSSLClient
{
	public partial class TElSSLClient
	{
		/// <summary>Keying material of the session (RFC 5705 exporter): BouncyCastle exports only while the handshake
		/// completes, so this raises "not supported".</summary>
		public virtual byte[] GenerateExporter(byte[] Label, byte[] Context, int Length)
		{
			throw new System.NotSupportedException("Keying material export is not supported");
		}

		/// <summary>The client peer of a DTLS handshake; ResendMillis: the first retransmission wait (0: BouncyCastle's).</summary>
		protected internal TlsClient CreateDtlsPeer(int ResendMillis)
		{
			return new DtlsPeer(this, ResendMillis);
		}

		/// <summary>The peer has sent close_notify.</summary>
		protected internal bool FPeerClosed;

		protected internal void DoSend(byte[] Buffer)
		{
			OnSend(this, Buffer);
		}

		protected internal int DoReceive(ref byte[] Buffer, int MaxSize)
		{
			int Size;
			OnReceive(this, ref Buffer, MaxSize, out Size);
			return Size;
		}

		protected internal void DoData(byte[] Data)
		{
			if (FOnData != null)
				FOnData(this, Data);
		}

		protected internal void DoOpen()
		{
			FActive = true;
			if (OnOpenConnection != null)
				OnOpenConnection(this);
			if (OnOpenSession != null)
				OnOpenSession(this, true);
		}

		protected internal void DoError(int Code, bool Remote)
		{
			if (OnError != null)
				OnError(this, Code, true, Remote);
		}

		/// <summary>The session has ended (Secure: it had been established).</summary>
		protected internal void DoClosed(TSBCloseReason Reason, bool Secure)
		{
			FActive = false;
			ConnectionInfo.ConnectionEstablished = false;
			if (OnCloseSession != null)
				OnCloseSession(this, Secure);
			if (OnCloseConnection != null)
				OnCloseConnection(this, Reason);
		}

		class DtlsPeer : DefaultTlsClient
		{
			readonly TElSSLClient FClient;
			readonly int FResendMillis;

			public DtlsPeer(TElSSLClient Owner, int ResendMillis) : base(new BcTlsCrypto(new SecureRandom()))
			{
				FClient = Owner;
				FResendMillis = ResendMillis;
			}

			protected override ProtocolVersion[] GetSupportedVersions()
			{
				List<ProtocolVersion> Result = new List<ProtocolVersion>();
				if ((FClient.Versions & 16) != 0)
					Result.Add(ProtocolVersion.DTLSv12);
				if ((FClient.Versions & (4 | 8)) != 0)
					Result.Add(ProtocolVersion.DTLSv10);
				return Result.ToArray();
			}

			public override int GetHandshakeResendTimeMillis()
			{
				return FResendMillis > 0 ? FResendMillis : base.GetHandshakeResendTimeMillis();
			}

			public override void NotifyHandshakeBeginning()
			{
				base.NotifyHandshakeBeginning();
				if (FClient.OnInitSession != null)
					FClient.OnInitSession(FClient, true);
			}

			public override void ProcessServerExtensions(IDictionary<int, byte[]> ServerExtensions)
			{
				base.ProcessServerExtensions(ServerExtensions);
				if (ServerExtensions != null)
					FClient.PeerExtensions.LoadReceived(ServerExtensions);
				if (FClient.OnExtensionsReceived != null)
					FClient.OnExtensionsReceived(FClient, TSBSSLExtensionDisposition.tedServerHello);
			}

			public override void NotifyAlertReceived(short AlertLevel, short AlertDescription)
			{
				base.NotifyAlertReceived(AlertLevel, AlertDescription);
				if (AlertDescription == Org.BouncyCastle.Tls.AlertDescription.close_notify)
					FClient.FPeerClosed = true;
			}

			public override TlsAuthentication GetAuthentication()
			{
				return new DtlsAuthentication(FClient);
			}

			public override void NotifyHandshakeComplete()
			{
				base.NotifyHandshakeComplete();
				TElSSLConnectionInfo Info = FClient.ConnectionInfo;
				Info.Version = (short)(m_context.ServerVersion.Equals(ProtocolVersion.DTLSv12) ? 16 : 4);
				FClient.CurrentVersion = Info.Version;
				Info.SessionID = m_context.SecurityParameters.SessionID ?? new byte[0];
				FClient.SessionID = Info.SessionID;
				FClient.CipherSuite = SBSSLConstants.__Global.CipherSuiteOfIANACode(m_context.SecurityParameters.CipherSuite);
				Info.CiphersuiteName = SBSSLConstants.__Global.SSLCipherSuiteNames[FClient.CipherSuite];
				Info.ConnectionEstablished = true;
				Info.SecureConnection = true;
				Info.ServerAuthenticated = true;
				if (FClient.OnCiphersNegotiated != null)
					FClient.OnCiphersNegotiated(FClient);
			}
		}

		class DtlsAuthentication : TlsAuthentication
		{
			readonly TElSSLClient FClient;

			public DtlsAuthentication(TElSSLClient Owner)
			{
				FClient = Owner;
			}

			public void NotifyServerCertificate(TlsServerCertificate ServerCertificate)
			{
				TElX509Certificate Cert = new TElX509Certificate();
				Cert.LoadFromBuffer(ServerCertificate.Certificate.GetCertificateAt(0).GetEncoded());
				TSBCertificateValidity Validity = TSBCertificateValidity.cvInvalid;
				int Reason = 0;
				if (FClient.OnCertificateValidate != null)
					FClient.OnCertificateValidate(FClient, Cert, ref Validity, ref Reason);
				if (Validity != TSBCertificateValidity.cvOk)
					throw new TlsFatalAlert(AlertDescription.bad_certificate);
			}

			public TlsCredentials GetClientCredentials(CertificateRequest CertificateRequest)
			{
				return null;
			}
		}
	}
}
