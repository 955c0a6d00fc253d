// Written from its callers: the members of the TLS server engine the FTP server unit (SBFTPSServer's
// TElFTPSServer) calls on its template, control-channel and data-channel servers. Additive to TElSSLServer.Engine.cs.
namespace SBSSLServer
{
	public partial class TElSSLServer
	{
		bool[] FCompressionAlgorithms = new bool[2];

		public TElSSLServer()
		{
		}

		public TElSSLServer(object AOwner) : this()
		{
		}

		public bool Active { get { return GetActive(); } }

		/// <summary>The negotiated cipher suite's code (0 before the handshake; the written engine keeps no code table).</summary>
		public short CipherSuite { get { return 0; } }

		public short CurrentVersion { get { return FConnectionInfo.Version; } }

		/// <summary>Always null compression (TLS compression is not negotiated).</summary>
		public short CompressionAlgorithm { get { return 0; } }

		public int get_CipherSuitePriorities(short Index)
		{
			return FCipherSuitePriorities[Index];
		}

		public bool get_CompressionAlgorithms(short Index)
		{
			return FCompressionAlgorithms[Index];
		}

		public void set_CompressionAlgorithms(short Index, bool Value)
		{
			FCompressionAlgorithms[Index] = Value;
		}

		public void SendData(byte[] Buffer)
		{
			SendData(Buffer, 0, Buffer == null ? 0 : Buffer.Length);
		}

		/// <summary>Copies the settings of a template server (the FTP server keeps one and makes a server per channel from it).</summary>
		public void AssignFromTemplate(TElSSLServer Tpl)
		{
			if (Tpl == null)
				return;
			Enabled = Tpl.Enabled;
			CertStorage = Tpl.CertStorage;
			ClientCertStorage = Tpl.ClientCertStorage;
			Versions = Tpl.Versions;
			Options = Tpl.Options;
			RenegotiationAttackPreventionMode = Tpl.RenegotiationAttackPreventionMode;
			ClientAuthentication = Tpl.ClientAuthentication;
			AuthenticationLevel = Tpl.AuthenticationLevel;
			ForceCertificateChain = Tpl.ForceCertificateChain;
			IgnoreServerNameExtension = Tpl.IgnoreServerNameExtension;
			SessionPool = Tpl.SessionPool;
			ServerCertIndex = Tpl.ServerCertIndex;
			System.Array.Copy(Tpl.FCipherSuites, FCipherSuites, FCipherSuites.Length);
			System.Array.Copy(Tpl.FCipherSuitePriorities, FCipherSuitePriorities, FCipherSuitePriorities.Length);
			System.Array.Copy(Tpl.FECCurves, FECCurves, FECCurves.Length);
			System.Array.Copy(Tpl.FECPoints, FECPoints, FECPoints.Length);
			System.Array.Copy(Tpl.FCompressionAlgorithms, FCompressionAlgorithms, FCompressionAlgorithms.Length);
			FRemoteSigningParams.Assign(Tpl.FRemoteSigningParams);
		}
	}
}
