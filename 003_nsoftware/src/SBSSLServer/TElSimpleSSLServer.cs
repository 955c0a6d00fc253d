// Absent from the first commit: the simple SSL server, written from its callers (the first-commit
// TElSimpleSSLServerThread, SBSimpleOAuth2's redirect receiver and Core/TlsServerHost.cs): a TCP server whose connections
// are first-commit TElSimpleSSLServerThread objects, each copying these settings into its own TLS server engine
// (TElSSLServer, written over BouncyCastle's TLS server) and raising its events here with the thread as the sender.
using System;
using SBBaseClasses;
using SBCustomCertStorage;
using SBSSLCommon;
using SBTCPServer;
using SBUtils;
using SBX509;

namespace SBSSLServer
{
	public partial class TElSimpleSSLServer : TElTCPServer
	{
		protected internal TSBSSLPredefinedConfiguration FConfiguration = TSBSSLPredefinedConfiguration.spcDefault;
		protected internal TSBErrorEvent FOnSSLError;
		protected internal TSBExtensionsReceivedEvent FOnExtensionsReceived;
		protected internal TSBExtensionsPreparedEvent FOnExtensionsPrepared;
		protected internal TSBRenegotiationStartEvent FOnRenegotiationStart;
		protected internal TSBCertificateURLsEvent FOnCertificateURLs;
		protected internal TSBCiphersNegotiatedEvent FOnCiphersNegotiated;
		protected internal TSBServerKeyNeededEvent FOnKeyNeeded;
		protected internal TSBCertificateValidateEvent FOnCertificateValidate;
		protected internal TSBServerSrpDbNeededEvent FSRPDbNeeded;
		protected internal TSBDataEvent FOnData;
		protected internal TSBSimpleSSLServerDataEvent FOnDataFromClient;
		protected internal TSBSimpleSSLServerRemoteSignEvent FOnRemoteSign;
		protected internal TSBSimpleSSLServerRemoteDecryptEvent FOnRemoteDecrypt;
		protected internal TElServerSSLExtensions FExtensions = new TElServerSSLExtensions();
		protected internal TElSSLRemoteSigningParams FRemoteSigningParams = new TElSSLRemoteSigningParams();
		bool[] FCipherSuites = new bool[256];
		int[] FCipherSuitePriorities = new int[256];
		bool[] FECCurves = new bool[32];
		bool[] FECPoints = new bool[3];

		public TElCustomCertStorage CertStorage;
		public TElCustomCertStorage ClientCertStorage;
		public short Versions = 16 | 32;
		public int Options;
		public TSBRenegotiationAttackPreventionMode RenegotiationAttackPreventionMode;
		public bool UseTLS = true;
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
		public string CommonName = "";

		public event TSBErrorEvent OnSSLError { add { FOnSSLError += value; } remove { FOnSSLError -= value; } }
		public event TSBExtensionsReceivedEvent OnExtensionsReceived { add { FOnExtensionsReceived += value; } remove { FOnExtensionsReceived -= value; } }
		public event TSBExtensionsPreparedEvent OnExtensionsPrepared { add { FOnExtensionsPrepared += value; } remove { FOnExtensionsPrepared -= value; } }
		public event TSBRenegotiationStartEvent OnRenegotiationStart { add { FOnRenegotiationStart += value; } remove { FOnRenegotiationStart -= value; } }
		public event TSBCertificateValidateEvent OnCertificateValidate { add { FOnCertificateValidate += value; } remove { FOnCertificateValidate -= value; } }
		public event TSBServerKeyNeededEvent OnKeyNeeded { add { FOnKeyNeeded += value; } remove { FOnKeyNeeded -= value; } }
		public event TSBDataEvent OnData { add { FOnData += value; } remove { FOnData -= value; } }
		public event TSBSimpleSSLServerDataEvent OnDataFromClient { add { FOnDataFromClient += value; } remove { FOnDataFromClient -= value; } }
		public event TSBSimpleSSLServerRemoteSignEvent OnRemoteSign { add { FOnRemoteSign += value; } remove { FOnRemoteSign -= value; } }
		public event TSBSimpleSSLServerRemoteDecryptEvent OnRemoteDecrypt { add { FOnRemoteDecrypt += value; } remove { FOnRemoteDecrypt -= value; } }

		public TElServerSSLExtensions Extensions { get { return FExtensions; } }
		public TElSSLRemoteSigningParams RemoteSigningParams { get { return FRemoteSigningParams; } }

		public bool this[short Index] { get { return FCipherSuites[Index]; } set { FCipherSuites[Index] = value; } }

		public void set_CipherSuitePriorities(short Index, int Value)
		{
			FCipherSuitePriorities[Index] = Value;
		}

		public int get_CipherSuitePriorities(short Index)
		{
			return FCipherSuitePriorities[Index];
		}

		public bool get_ECCurves(int Index)
		{
			return FECCurves[Index];
		}

		public void set_ECCurves(int Index, bool Value)
		{
			FECCurves[Index] = Value;
		}

		public bool get_ECPoints(int Index)
		{
			return FECPoints[Index];
		}

		public void Configure(TSBSSLPredefinedConfiguration Configuration)
		{
			FConfiguration = Configuration;
		}

		protected internal override TElTCPServerClientThread CreateSessionThread()
		{
			return new TElSimpleSSLServerThread();
		}

		TElSimpleSSLServerThread Client(int ConnectionId)
		{
			TElSimpleSSLServerThread Thread = GetClientThreadByID(ConnectionId) as TElSimpleSSLServerThread;
			if (Thread == null)
				throw new EElSimpleSSLServerError("Unknown connection " + ConnectionId);
			return Thread;
		}

		public void SendData(int ConnectionId, byte[] Data)
		{
			Client(ConnectionId).SendData(Data);
		}

		public void SendText(int ConnectionId, string Text)
		{
			Client(ConnectionId).SendText(Text);
		}

		public bool SendKeepAlive(int ConnectionId)
		{
			return Client(ConnectionId).SendKeepAlive();
		}

		public void GetConnectionInfo(int ConnectionId, TElSimpleSSLServerConnectionInfo Info, TElMemoryCertStorage CertChain)
		{
			Client(ConnectionId).GetConnectionInfo(Info, CertChain);
		}
	}
}
