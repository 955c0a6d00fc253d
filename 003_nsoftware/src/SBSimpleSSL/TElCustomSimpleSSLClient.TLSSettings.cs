// Written from its callers: the members of the simple SSL client that Core.TlsClientSettingsBase (the TLS
// settings base of the CRL/OCSP managers) sets and reads beyond TElCustomSimpleSSLClient.cs/.HTTP.cs. They are held; the
// written client (TLS over BouncyCastle) raises only OnTLSPrepare, OnTLSEstablished and OnTLSShutdown (TElCustomSimpleSSLClient.cs)
// and fills the connection info, version and cipher suite at handshake completion; it does not fill the extension set.
using SBSSLCommon;
using SBSSLClient;

namespace SBSimpleSSL
{
	public partial class TElCustomSimpleSSLClient
	{
		public short CurrentVersion;
		public short CipherSuite;
		public byte[] SessionID = new byte[0];
		public readonly TElSSLRemoteSigningParams RemoteSigningParams = new TElSSLRemoteSigningParams();
		public readonly TElClientSSLExtensions Extensions = new TElClientSSLExtensions();
		public readonly TElSSLConnectionInfo ConnectionInfo = new TElSSLConnectionInfo();

		public event TSBSSLRemoteSignEvent OnRemoteSign;
		public event TSBClientKeyNeededEvent OnKeyNeeded;
		public event TSBTLSPrepareEvent OnTLSPrepare;
		public event TSBTLSEstablishedEvent OnTLSEstablished;
		public event TSBTLSShutdownEvent OnTLSShutdown;
		public event TSBCiphersNegotiatedEvent OnCiphersNegotiated;
		public event TSBExtensionsReceivedEvent OnExtensionsReceived;
	}
}
