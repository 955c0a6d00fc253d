/*
 * Provides a collection type built on ZC that also implements IList. sl produces a fresh empty dLW
 * and sv produces a new dLu, so the items this collection creates are dLu extension snapshots.
 */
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
using SBPGPBase;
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
using SBJWT;
using SBJCEKMNK;
using System.Collections;

namespace sbx220v
{
	public class dLW  : ZC, IList
	{
		public override ZC sl()
		{
			return new dLW();
		}
		
		/// <summary>
		/// This is the element factory: each new item is a dLu, whose constructor clears every
		/// flag.
		/// </summary>
		public override ZH sv()
		{
			return new dLu();
		}
		
		public dLW()
		{
		}
		
		public override void sG()
		{
			base.sG();
		}
	}
}
