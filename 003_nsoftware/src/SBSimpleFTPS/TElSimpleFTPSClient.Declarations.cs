// Minimal declaration (issue 21): the FTPS client as Core.TlsClientSettingsBase (the TLS settings base of the CRL/OCSP
// managers) names it. The first-commit FTPS client unit is not in the build: its settings and events are held, and
// nothing here connects.
using SBSSLCommon;
using SBSSLClient;

namespace SBSimpleFTPS
{
	public delegate void TSBFTPSRemoteSignEvent(object Sender, bool DataChannel, SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial, SBPublicKeyCrypto.TElPublicKeyCrypto Crypto, byte[] Hash, ref byte[] SignedHash);

	public class TElSimpleFTPSClient : SBSocketClient.TElBaseSocketClient
	{
		public short Version;
		public readonly TElSSLClient SSLClient = new TElSSLClient();
		public SBCustomCertStorage.TElCustomCertStorage ClientCertStorage;
		public readonly TElSSLRemoteSigningParams RemoteSigningParams = new TElSSLRemoteSigningParams();
		public readonly TElClientSSLExtensions Extensions = new TElClientSSLExtensions();
		public readonly TElSSLConnectionInfo ControlConnectionInfo = new TElSSLConnectionInfo();
		public readonly SBSocket.TElClientSocketBinding DataSocketBinding = new SBSocket.TElClientSocketBinding();

		public event TSBFTPSRemoteSignEvent OnRemoteSign;
		public event SBX509.TSBCertificateValidateEvent OnCertificateValidate;
		public event TSBSSLCertValidatorPreparedEvent OnCertValidatorPrepared;
		public event TSBSSLCertValidatorFinishedEvent OnCertValidatorFinished;
		public event TSBClientKeyNeededEvent OnKeyNeeded;
		public event TSBCertificateNeededExEvent OnCertificateNeededEx;
		public event TSBTLSPrepareEvent OnTLSPrepare;
		public event TSBTLSEstablishedEvent OnTLSEstablished;
		public event TSBTLSShutdownEvent OnTLSShutdown;
		public event TSBCiphersNegotiatedEvent OnCiphersNegotiated;
		public event TSBCertificateStatusEvent OnCertificateStatus;
	}
}
