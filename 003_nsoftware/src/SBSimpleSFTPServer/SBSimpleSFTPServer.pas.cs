using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using SBConstants;
using SBUtils;
using SBSSHConstants;
using SBSSHCommon;
using SBSimpleSSH;
using SBSimpleSSHServer;
using SBSSHKeyStorage;
using SBSocket;
using SBPublicKeyCrypto;
using SBSftpCommon;
using SBSftpServer;

namespace SBSimpleSFTPServer
{
//type
	public delegate void TSBSimpleSFTPServerGetServerObjectEvent(object Sender, ref TElSFTPServer Server);
} // namespace SBSimpleSFTPServer
