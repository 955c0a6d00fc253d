using System.Runtime.InteropServices.ComTypes;
using System.Security.Cryptography;
using SBConstants;
using SBUtils;
using SBArrayBuilder;
using SBX509;
using SBLDAP;
using SBPDF;
using SBCustomCertStorage;
using SBUtilityTypes;
using SBVCard;
using SBCRLCommon;
using SBCRL;
using SBOCSPCommon;
using SBOCSPClient;
using SBSSHCommon;
using SBSSHKeyStorage;
using SBSSHPacketReader;
using SBSSHPacketWriter;
using SBSocket;
using SBStringUtils;
using SBStringList;
using SBTransportQueue;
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
