using SBXCertificateManager;
using SBWebDAVClient;
using SBWebSocketClient;
using SBWebSocketServer;
using SBSMTPClient;
using SBStrUtils;
using SBUtils;
using SBCrypto;
using SBImplicitTLS;
using SBEncryptedMessages;
using SBPGPKeys;
using SBEmailMessage;
using SBTSPClient;
using SBX509;
using SBDADES;
using SBJSON;
using SBABPCommon;
using SBClientHello;
using SBRand;
using SBBinaryTreeBasic;
using SBBinaryTreeAVL;
using SBBinaryTreeRB;
using SBSMIMECommon;
using SBSMIMEMessages;
using SBSMIME;
using SBLDAPMessage;
using SBLDAPUtils;
using SBMHTML;
using SBASN1Tree;
using SBASN1CryptKey;
using SBSocket;
using SBRandom;
using SBCRLCommon;
using SBCryptoProv;
using SBHTTPCommon;
using SBSubsetSum;
using SBCAdESCommon;
using SBXAdESCommon;
using SBXMLBase;
using SBXMLTreeBasic;

namespace sbx220v
{
	/// <summary>
	/// Marker type named "WebDAVFileOperation" through the ZF attribute; it has no members.
	/// </summary>
	[ZF("WebDAVFileOperation")]
	public class dkV
	{
		public dkV()
		{
		}
	}
}
