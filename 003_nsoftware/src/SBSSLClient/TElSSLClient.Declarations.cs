// Minimal declaration: the SSL engine's client class as Core.TlsClientSettingsBase (the TLS settings base of the
// CRL/OCSP managers) names it. The class is in no file of the repo: its settings and events are held, nothing is
// negotiated (no member of the engine's record layer/handshake is declared).
using SBSSLCommon;

namespace SBSSLClient
{
	public partial class TElSSLClient : TElSSLClass
	{
		public string RemoteHost = "";
		public string RemoteIP = "";
		public short CurrentVersion;
		public short CipherSuite;
		public byte[] SessionID = new byte[0];
		public SBCustomCertStorage.TElCustomCertStorage ClientCertStorage;
		public readonly TElSSLRemoteSigningParams RemoteSigningParams = new TElSSLRemoteSigningParams();
		public readonly TElClientSSLExtensions Extensions = new TElClientSSLExtensions();
		public readonly TElSSLConnectionInfo ConnectionInfo = new TElSSLConnectionInfo();

		public event TSBSSLRemoteSignEvent OnRemoteSign;
		public event SBX509.TSBCertificateValidateEvent OnCertificateValidate;
		public event TSBSSLCertValidatorPreparedEvent OnCertValidatorPrepared;
		public event TSBSSLCertValidatorFinishedEvent OnCertValidatorFinished;
		public event TSBClientKeyNeededEvent OnKeyNeeded;
		public event TSBCertificateNeededExEvent OnCertificateNeededEx;
		public event TSBExtensionsReceivedEvent OnExtensionsReceived;
		public event TSBSSLInitSessionEvent OnInitSession;
		public event TSBSSLOpenSessionEvent OnOpenSession;
		public event TSBSSLCloseSessionEvent OnCloseSession;
		public event TSBCiphersNegotiatedEvent OnCiphersNegotiated;
		public event TSBCertificateStatusEvent OnCertificateStatus;

		// The transport calls the first-commit WebSocket client (SBWebSocketClient) makes on its control: no engine stands
		// here, so they raise; the simple SSL client's data channel (a connection that is up) overrides them. OnData
		// receives what DataAvailable reads once the data channel's owner no longer takes it.
		protected internal SBUtils.TSBDataEvent FOnData;

		public event SBUtils.TSBDataEvent OnData
		{
			add { FOnData = (SBUtils.TSBDataEvent)System.Delegate.Combine(FOnData, value); }
			remove { FOnData = (SBUtils.TSBDataEvent)System.Delegate.Remove(FOnData, value); }
		}

		public virtual void SendData(byte[] Buffer)
		{
			if (SendPlain(Buffer))
				return;
			throw new System.NotSupportedException("The SSL engine is not in the build");
		}

		public virtual void DataAvailable()
		{
			if (ReceivePlain())
				return;
			throw new System.NotSupportedException("The SSL engine is not in the build");
		}

		public virtual void Close(bool Silent)
		{
			if (ClosePlain(Silent))
				return;
			throw new System.NotSupportedException("The SSL engine is not in the build");
		}
	}
}
