/*
 * Holds a snapshot of an SMTP server's advertised extensions. V fills it from a connected
 * TElSMTPClient, X clears it, CM copies another dLu, and the getters expose each flag plus the
 * maximum message size. dLZ keeps one in J, refreshing it after connect and clearing it on
 * disconnect.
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

namespace sbx220v
{
	public class dLu : ZH
	{
		protected internal bool E;
		protected internal bool eon;
		protected internal bool l;
		protected internal bool k;
		protected internal bool N;
		protected internal bool h;
		protected internal int y;
		protected internal bool u;
		protected internal bool j;
		protected internal bool q;
		
		protected internal void X()
		{
			// Resets every flag to false and y to 0; the constructor and V both start from this
			// state.
			this.E = false;
			eon = false;
			l = false;
			k = false;
			N = false;
			h = false;
			this.y = 0;
			this.u = false;
			j = false;
			q = false;
		}
		
		protected internal void V(SBSMTPClient.TElSMTPClient client)
		{
			dLu self = this;
			self.X();
			if (client == null)
				return ;
			l = client.ExtensionEHLOSupported;
			// Extension details are read only when EHLO is supported; otherwise every flag except
			// l stays false and y stays 0.
			if (l)
			{
				this.E = client.ExtensionAuthLoginSupported;
				eon = client.ExtensionAuthPlainSupported;
				k = client.ExtensionBinarySupported;
				N = client.ExtensionChunkingSupported;
				h = client.ExtensionDSNSupported;
				this.y = client.MaxMessageSize;
				this.u = client.ExtensionSASLLoginSupported;
				j = client.ExtensionSizeSupported;
				q = client.ExtensionStatusCodesSupported;
			}
		}
		
		public override void CM(ZH source)
		{
			dLu self = this;
			// A null source clears this snapshot instead of failing, and a source that is not a
			// dLu goes to ZS.O before anything is copied.
			if (source == null)
			{
				self.X();
				return ;
			}
			if (!(source is dLu))
				ZS.O();
			base.CM(source);
			this.E = ((dLu) source).E;
			eon = ((dLu) source).eon;
			l = ((dLu) source).l;
			k = ((dLu) source).k;
			N = ((dLu) source).N;
			h = ((dLu) source).h;
			this.y = ((dLu) source).y;
			this.u = ((dLu) source).u;
			// DY returns P, which returns j, so this copies the source's j like the other fields.
			j = ((dLu) source).DY();
			q = ((dLu) source).q;
		}
		
		public override ZH sp()
		{
			return new dLu();
		}
		
		public dLu()
		{
			dLu self = this;
			self.X();
		}
		
		public override void sG()
		{
			base.sG();
		}
		
		public bool F()
		{
			return this.E;
		}
		
		public bool R()
		{
			return eon;
		}
		
		public bool m()
		{
			return l;
		}
		
		public bool O()
		{
			return k;
		}
		
		public bool A()
		{
			return N;
		}
		
		public bool K()
		{
			return h;
		}
		
		/// <summary>
		/// Maximum message size as captured from the client; it is 0 when EHLO was not supported or
		/// after X.
		/// </summary>
		public int Q()
		{
			return this.y;
		}
		
		public bool g()
		{
			return this.u;
		}
		
		public bool P()
		{
			return j;
		}
		
		public bool W()
		{
			return q;
		}
		
		public bool DY()
		{
			dLu self = this;
			return self.P();
		}
	}
}
