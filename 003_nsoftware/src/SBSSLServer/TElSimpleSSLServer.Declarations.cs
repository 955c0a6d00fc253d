// Minimal declaration (issue 21): only the members SBSimpleOAuth2 (the browser redirect receiver and the client's
// server defaults) names. The simple SSL
// server is absent from the first commit (TElSimpleSSLServerThread.cs and the TLS server engine stay out of the build):
// settings are held, activating the server raises "unsupported".
using SBBaseClasses;
using SBCustomCertStorage;
using SBSSLCommon;
using SBUtils;

namespace SBSSLServer
{
	public class TElSimpleSSLServer : TSBDisposableBase
	{
		public event TSBDataEvent OnData;
		public event TSBErrorEvent OnSSLError;
		public TElCustomCertStorage CertStorage;
		public short Versions;
		public string Host = "";
		public int Port;
		public int SocketTimeout;
		public bool UseIPv6;
		public bool UseTLS;
		bool[] FCipherSuites = new bool[256];
		int[] FCipherSuitePriorities = new int[256];

		public void Configure(TSBSSLPredefinedConfiguration Configuration)
		{
		}

		public bool this[short Index] { get { return FCipherSuites[Index]; } set { FCipherSuites[Index] = value; } }

		public void set_CipherSuitePriorities(short Index, int Value)
		{
			FCipherSuitePriorities[Index] = Value;
		}

		public int get_CipherSuitePriorities(short Index)
		{
			return FCipherSuitePriorities[Index];
		}

		public bool Active
		{
			get { return false; }
			set { if (value) throw new ESecureBlackboxError("TLS servers are not supported"); }
		}

		public void SendData(int ConnectionId, byte[] Data)
		{
			throw new ESecureBlackboxError("TLS servers are not supported");
		}
	}

	// Only the default protocol versions are read (TLS 1.2 and 1.3: 16 | 32, as the supported-versions extension's default).
	public class TElSSLServer : TSBDisposableBase
	{
		public short Versions = 16 | 32;
	}

	public class TElSimpleSSLServerThread
	{
		public int ConnectionId;
	}
}
