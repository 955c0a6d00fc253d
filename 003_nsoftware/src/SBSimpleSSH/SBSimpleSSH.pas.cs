/*
 * Holds message constants for a simple SSH client, one formatted with an error code and one plain.
 */
using SBCRL;
using SBConstants;
using SBX509;
using SBSSHConstants;
using SBSSHKeyStorage;
using SBSocket;
using SBPGPKeys;
using SBSymmetricCrypto;
using SBCustomCertStorage;
using SBMessages;
using SBUtils;
using SBPublicKeyCrypto;
using SBSSHClient;
using SBSSHCommon;
using SBStringList;
using System.Net.Sockets;

namespace SBSimpleSSH
{
	public static class __Global
	{
	//const
		public const string SFailedToOpenTunnel = "Failed to open SSH tunnel due to error %d";
		/// <summary>
		/// Unlike the tunnel message, it has no %d placeholder, so it takes no argument.
		/// </summary>
		public const string SCommandExecutionTimeoutExceeded = "Command execution timeout exceeded";
	//end
	}
} // namespace SBSimpleSSH
