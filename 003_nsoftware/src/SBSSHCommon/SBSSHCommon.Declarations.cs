// Minimal declaration (issue 21): the one SBSSHCommon type Core.KeyAlgorithmMapper (SSHKeyManager's path) names, as
// SBSSHCommon.cs declares it. SBSSHCommon.cs stays out of the build: it names the absent SSH transport classes
// (TElSSHClass, TElSSHTunnelConnection, TElCustomSSHTunnel, TElSSHAuthHandler).
namespace SBSSHCommon
{
	public enum TSBSSHStrictKexMode {
		skmUnaware,
		skmTry,
		skmTryOrUseUnaffectedAlgs,
		skmRequire
	}
}
