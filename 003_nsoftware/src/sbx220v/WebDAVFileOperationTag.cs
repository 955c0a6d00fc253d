/*
 * Declares an empty class whose only content is the ZF attribute with the string
 * "WebDAVFileOperation" and a parameterless constructor.
 */
using SBWebDAVClient;
using SBWebSocketClient;
using SBWebSocketServer;
using SBSMTPClient;
using SBStrUtils;
using SBUtils;
using SBPGPKeys;
using SBTSPClient;
using SBX509;
using SBJSON;
using SBASN1Tree;
using SBSocket;
using SBRandom;
using SBCryptoProv;

namespace sbx220v
{
	[ZF("WebDAVFileOperation")]
	public class WebDAVFileOperationTag
	{
		public WebDAVFileOperationTag()
		{
		}
	}
}
