// Minimal declarations (issue 21): the SBSSHCommon types the built units name: the strict-KEX mode Core.KeyAlgorithmMapper
// (SSHKeyManager's path) converts, as SBSSHCommon.cs declares it, and the tunnel base the SFTP common unit's event types
// (SBSftpCommon.pas.cs) name (a name only: no tunnel is opened). SBSSHCommon.cs stays out of the build: it names the absent SSH transport classes
// (TElSSHClass, TElSSHTunnelConnection, TElSSHAuthHandler, the tunnel classes on TElCustomSSHTunnel).
namespace SBSSHCommon
{
	public enum TSBSSHStrictKexMode {
		skmUnaware,
		skmTry,
		skmTryOrUseUnaffectedAlgs,
		skmRequire
	}

	public class TElCustomSSHTunnel : SBBaseClasses.TSBDisposableBase
	{
	}
}
