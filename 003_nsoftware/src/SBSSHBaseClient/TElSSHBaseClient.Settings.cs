// Written from their callers (Core/SshSession.cs sets and reads them on the simple SSH client): the base client's
// connection settings (local binding, IPv6, speed limits, SOCKS proxy, web tunnel), handed to the socket when Open connects
// (the socket itself refuses proxies, so the web tunnel's answer stays empty), the user-auth settings and the negotiated
// algorithms of the SSH client, and the close event with its reason (error or normal close).
namespace SBSSHBaseClient
{
	public partial class TElSSHBaseClient
	{
		protected internal SBStringList.TElStringList FWebTunnelRequestHeaders = new SBStringList.TElStringList();
		protected internal SBStringList.TElStringList FWebTunnelResponseHeaders = new SBStringList.TElStringList();
		protected internal string FWebTunnelResponseBody = "";
		protected internal SBUtils.TSBCloseConnectionEvent FOnSBCloseConnection;

		public string LocalAddress { get; set; } = "";
		public int LocalPort { get; set; }
		public bool UseIPv6 { get; set; }
		public int IncomingSpeedLimit { get; set; }
		public int OutgoingSpeedLimit { get; set; }
		public bool UseSocks { get; set; }
		public string SocksServer { get; set; } = "";
		public int SocksPort { get; set; }
		public string SocksUserCode { get; set; } = "";
		public string SocksPassword { get; set; } = "";
		public int SocksAuthentication { get; set; }
		public int SocksVersion { get; set; }
		public bool SocksUseIPv6 { get; set; }
		/// <summary>The web tunnel (HTTP CONNECT proxy) is used when its address is set.</summary>
		public string WebTunnelAddress { get; set; } = "";
		public int WebTunnelPort { get; set; }
		public string WebTunnelUserId { get; set; } = "";
		public string WebTunnelPassword { get; set; } = "";
		public int WebTunnelAuthentication { get; set; }
		public SBStringList.TElStringList WebTunnelRequestHeaders { get { return FWebTunnelRequestHeaders; } }
		public SBStringList.TElStringList WebTunnelResponseHeaders { get { return FWebTunnelResponseHeaders; } }
		public string WebTunnelResponseBody { get { return FWebTunnelResponseBody; } }

		public SBSSHClient.TElSSHClient InternalClient { get { return FClient; } }
		public int AuthenticationTypes { get { return FClient.AuthenticationTypes; } set { FClient.AuthenticationTypes = value; } }
		public int AuthAttempts { get { return FClient.AuthAttempts; } set { FClient.AuthAttempts = value; } }
		public bool ForceCompression { get { return FClient.ForceCompression; } set { FClient.ForceCompression = value; } }
		public SBSSHCommon.TSBSSHStrictKexMode StrictKexMode { get { return FClient.StrictKexMode; } set { FClient.StrictKexMode = value; } }
		public string ServerCloseReason { get { return FClient.ServerCloseReason; } }
		public string ServerSoftwareName { get { return FClient.ServerSoftwareName; } }
		public short KexAlgorithm { get { return (short)FClient.FSSH2Params.KexAlgorithm; } }
		public short PublicKeyAlgorithm { get { return (short)FClient.FPublicKeyAlgorithm; } }
		public short EncryptionAlgorithmClientToServer { get { return (short)FClient.FEncryptionAlgorithmCS; } }
		public short EncryptionAlgorithmServerToClient { get { return (short)FClient.FEncryptionAlgorithmSC; } }
		public short MacAlgorithmClientToServer { get { return (short)FClient.FMacAlgorithmCS; } }
		public short MacAlgorithmServerToClient { get { return (short)FClient.FMacAlgorithmSC; } }
		public short CompressionAlgorithmClientToServer { get { return (short)FClient.FCompressionAlgorithmCS; } }
		public short CompressionAlgorithmServerToClient { get { return (short)FClient.FCompressionAlgorithmSC; } }

		public event SBSSHCommon.TSSHAuthenticationFailedEvent ObribeMexationFailed { add { FClient.ObribeMexationFailed += value; } remove { FClient.ObribeMexationFailed -= value; } }
		public event SBTypes.TNotifyEvent ObribeMexationSuccess { add { FClient.ObribeMexationSuccess += value; } remove { FClient.ObribeMexationSuccess -= value; } }
		public event SBSSHCommon.TSSHAuthenticationAttemptEvent ObribeMexationAttempt { add { FClient.ObribeMexationAttempt += value; } remove { FClient.ObribeMexationAttempt -= value; } }
		public event SBSSHCommon.TSSHAuthenticationStartEvent ObribeMexationStart { add { FClient.ObribeMexationStart += value; } remove { FClient.ObribeMexationStart -= value; } }
		public event SBSSHCommon.TSSHBannerEvent OnBanner { add { FClient.OnBanner += value; } remove { FClient.OnBanner -= value; } }
		public event SBSSHCommon.TSSHPasswordChangeRequestEvent OnPasswordChangeRequest { add { FClient.OnPasswordChangeRequest += value; } remove { FClient.OnPasswordChangeRequest -= value; } }
		public event SBSSHCommon.TSSHPrivateKeyNeededEvent OnPrivateKeyNeeded { add { FClient.OnPrivateKeyNeeded += value; } remove { FClient.OnPrivateKeyNeeded -= value; } }
		public event SBSSHCommon.TSSHKexInitReceivedEvent OnKexInitReceived { add { FClient.OnKexInitReceived += value; } remove { FClient.OnKexInitReceived -= value; } }
		public event SBUtils.TSBCloseConnectionEvent OnCloseConnection { add { FOnSBCloseConnection += value; } remove { FOnSBCloseConnection -= value; } }

		/// <summary>The session ended: crError after an error of the session, else crClose.</summary>
		protected internal void DoCloseConnection()
		{
			if (FOnSBCloseConnection != null)
				FOnSBCloseConnection(this, FErrorCode != 0 ? SBUtils.TSBCloseReason.crError : SBUtils.TSBCloseReason.crClose);
		}

		/// <summary>The connection settings, handed to the socket before it connects.</summary>
		protected internal void ApplySocketSettings()
		{
			FSocket.OutgoingLocalBinding.LocalIntfAddress = LocalAddress ?? "";
			FSocket.OutgoingLocalBinding.Port = LocalPort;
			FSocket.UseIPv6 = UseIPv6;
			FSocket.IncomingSpeedLimit = IncomingSpeedLimit;
			FSocket.OutgoingSpeedLimit = OutgoingSpeedLimit;
			FSocket.UseSocks = UseSocks;
			FSocket.SocksServer = SocksServer;
			FSocket.SocksPort = SocksPort;
			FSocket.SocksUserCode = SocksUserCode;
			FSocket.SocksPassword = SocksPassword;
			FSocket.SocksAuthentication = SocksAuthentication;
			FSocket.SocksVersion = SocksVersion;
			FSocket.SocksUseIPv6 = SocksUseIPv6;
			FSocket.UseWebTunneling = !string.IsNullOrEmpty(WebTunnelAddress);
			FSocket.WebTunnelAddress = WebTunnelAddress;
			FSocket.WebTunnelPort = WebTunnelPort;
			FSocket.WebTunnelUserId = WebTunnelUserId;
			FSocket.WebTunnelPassword = WebTunnelPassword;
			FSocket.WebTunnelAuthentication = WebTunnelAuthentication;
			FSocket.WebTunnelRequestHeaders.Text = FWebTunnelRequestHeaders.Text;
		}
	}
}
