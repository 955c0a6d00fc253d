using System.Collections.Generic;

// Minimal declaration of the simple KMIP server (the first-commit SBKMIPSimpleServer stays out: its storage server
// SBKMIPBuiltInServer and the JSON encoding are absent): the TLS and socket settings the engines' value converter sets,
// held. The server itself runs as TElKMIPServer behind TElKMIPTLSServerTransport (both built).
namespace SBKMIPSimpleServer
{
	public class TElKMIPSimpleServer : SBBaseClasses.TSBDisposableBase
	{
		Dictionary<short, bool> FCipherSuites = new Dictionary<short, bool>();
		Dictionary<short, int> FCipherSuitePriorities = new Dictionary<short, int>();
		Dictionary<int, bool> FECCurves = new Dictionary<int, bool>();

		public int Timeout;
		public bool UseIPv6;
		public int IncomingSpeedLimit;
		public int OutgoingSpeedLimit;
		public string Host = "";
		public short SSLVersions;
		public short SSLOptions;
		public SBSSLCommon.TSBRenegotiationAttackPreventionMode RenegotiationAttackPreventionMode;
		public bool UseTLS;
		public bool SSLClientAuthentication;
		public SBSSLServer.TSBAuthenticationLevel SSLAuthenticationLevel;
		public SBSSLCommon.TSBSSLPredefinedConfiguration Configuration;

		public void ConfigureTLS(SBSSLCommon.TSBSSLPredefinedConfiguration Configuration)
		{
			this.Configuration = Configuration;
		}

		public bool this[short Index]
		{
			get { return FCipherSuites.TryGetValue(Index, out bool Value) && Value; }
			set { FCipherSuites[Index] = value; }
		}

		public void set_SSLCipherSuitePriorities(short Index, int Value)
		{
			FCipherSuitePriorities[Index] = Value;
		}

		public void set_ECCurves(int Index, bool Value)
		{
			FECCurves[Index] = Value;
		}
	}
}
