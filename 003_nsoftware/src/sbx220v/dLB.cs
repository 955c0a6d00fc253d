/*
 * Extends MC with four send helpers. Each one passes a media type to qw and then forwards the URL
 * and body to MC. m and Q go through MC.Q with JSON and XML respectively, while j and A go through
 * N. The nested kJ is the single shared type descriptor returned by si; it reports dLB as the type
 * and builds new instances from an owner and a context.
 */
using System;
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

namespace sbx220v
{
	public class dLB : MC
	{
		public dLB(Object owner, Object context) : base(owner, context)
		{
		}
		
		public override void sG()
		{
			base.sG();
		}
		
		public void m(String url, String content)
		{
			dLB self = this;
			self.qw("application/json");
			((MC) self).Q(url, content);
		}
		
		public void j(String url, String content)
		{
			dLB self = this;
			self.qw("application/json");
			self.N(url, content);
		}
		
		/// <summary>
		/// The cast to MC is what reaches the base Q; calling self.Q here would pick this same
		/// method and recurse without end.
		/// </summary>
		public void Q(String url, String content)
		{
			dLB self = this;
			self.qw("application/xml");
			((MC) self).Q(url, content);
		}
		
		public void A(String url, String content)
		{
			dLB self = this;
			self.qw("application/xml");
			self.N(url, content);
		}
		
		public class kJ : MC.nW
		{
			/// <summary>
			/// This is the single shared descriptor instance; si hands out this object rather than
			/// a new one per call.
			/// </summary>
			internal static readonly dLB.kJ X = new dLB.kJ();
			
			public kJ()
			{
			}
			
			// Type info
			
			public override System.Type sn()
			{
				return typeof(dLB);
			}
			
			public override Object Cq(Object owner, Object context)
			{
				return new dLB(owner, context);
			}
			
			public override void sz()
			{
				base.sz();
			}
			
			public override void rq()
			{
				base.rq();
			}
		}
		
		public override ZE.LR si()
		{
			return dLB.kJ.X;
		}
	}
}
