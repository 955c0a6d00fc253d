using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using SBConstants;
using SBUtils;
using SBArrayBuilder;
using SBSSHConstants;
using SBSSHCommon;
using SBSSHPacketReader;
using SBSSHPacketWriter;
using SBSSHPipe;
using SBSSHChannels;
using SBSSHShellChannels;
using SBSSHSFTPChannels;
using SBSSHSFTPCommon;
using SBSSHFileSystem;
using SBSimpleSSH;
using SBSimpleSSHServer;
using SBSSHKeyStorage;
using SBSocket;
using SBPublicKeyCrypto;
using SBStringUtils;
using SBSftpCommon;
using SBSftpServer;

namespace SBSimpleSFTPServer
{
//type
	public delegate void TSBSimpleSFTPServerGetServerObjectEvent(object Sender, ref TElSFTPServer Server);
} // namespace SBSimpleSFTPServer
