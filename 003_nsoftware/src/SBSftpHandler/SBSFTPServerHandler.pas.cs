using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using SBConstants;
using SBUtils;
using SBX509;
using SBPDF;
using SBCustomCertStorage;
using SBVCard;
using SBCRL;
using SBOCSPCommon;
using SBOCSPClient;
using SBSSHCommon;
using SBSSHKeyStorage;
using SBSocket;
using SBStringList;
using SBSftpServer;
using SBSftpCommon;
using SBSimpleSFTPServer;
using SBFTPSCommon;
using SBSimpleSSHServer;
using SBSimpleSSH;
using SBSimpleFTPSServer;
#if SBS_USEREGEX
#endif
namespace SBSftpHandler
{
	public static class __Global
	{
		//const
		public const string sServerNotAssigned = "Server was not assigned";
		//end
	}
}
