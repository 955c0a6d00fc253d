/*
 * Value type bundling three internal byte arrays; copies share the same array references.
 */
namespace SBSSHAuthAgent
{
	public struct TElSSHAuthAgentSSH2Key
	{
        internal byte[] FKeyArray;
        internal byte[] FCommentArray;
        internal byte[] FDATAArray;
	}
}
