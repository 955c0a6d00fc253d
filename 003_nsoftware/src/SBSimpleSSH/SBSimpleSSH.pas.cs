using SBArrayBuilder;
using SBCRL;
using SBCRLCommon;
using SBConstants;
using SBSimpleSFTPClient;
using SBUtilityTypes;
using SBX509;
using SBSSHConstants;
using SBSSHKeyStorage;
using SBSocks5;
using SBSocks4;
using SBSSHShellChannels;
using SBSSHTunnelChannels;
using SBSocket;
using SBPGPKeys;
using SBKeyStorage;
using SBSymmetricCrypto;
using SBCustomCertStorage;
using SBMessages;
using SBUtils;
using SBPublicKeyCrypto;
using SBSSHChannels;
using SBSSHClient;
using SBSSHCommon;
using SBStringUtils;
using SBStringList;
using SBSSHPacketReader;
using SBSSHPacketWriter;
using SBSSHPipe;
using SBSocksCommon;
using System.Net.Sockets;
using SBSockets;

namespace SBSimpleSSH
{
	public static class __Global
	{
	//const
		public const string SFailedToOpenTunnel = "Failed to open SSH tunnel due to error %d";
		/// <summary>
		/// This text has no placeholder, unlike the one above.
		/// </summary>
		public const string SCommandExecutionTimeoutExceeded = "Command execution timeout exceeded";
	//end
	}
} // namespace SBSimpleSSH
