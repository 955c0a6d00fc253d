/*
 * Adds WebSocket support to the WJ HTTPS server. rf turns on AllowWebSockets on edp once the base
 * server exists. rb attaches handlers that forward connection open and close, pong, text, binary,
 * authentication and request events to the sink emx, which Ch sets only for a dLX target. Plain
 * HTTP requests are limited to GET. Cl, Cv and sp send text, binary data and pings to one
 * connection by id, and send failures are passed to dyH.T.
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
using SBSimpleSSLServer;
using SBSimpleHTTPSServer;

namespace sbx220v
{
	public class dLa : WJ
	{
		// Event handlers
		
		protected void W(Object sender, long connectionId)
		{
			// Every handler checks emx for null, so nothing is raised until a sink is attached.
			if (emx != null)
				((dLX) emx).FireKeepAliveResponse(connectionId);
		}
		
		protected void X(Object sender, long connectionId, String text, bool last)
		{
			if (emx != null)
				((dLX) emx).FireTextData(connectionId, text, last);
		}
		
		protected void g(Object sender, long connectionId, byte[] data, bool last)
		{
			if (emx != null)
				((dLX) emx).FireBinaryData(connectionId, data, last);
		}
		
		protected void V(Object sender, long connectionId, SBWebSocketServer.TElWebSocketServer webSocket)
		{
			// The Open notification packs the peer details into one string, for example
			// "ConnectionId=7;QueryString=x=1;Key=k;SubProtocol=chat;Extensions=", with empty
			// fields kept.
			if (emx != null)
				emx.FireNotification("Open", "ConnectionId=" + ZS.rf(connectionId) + ";QueryString=" + webSocket.PeerQueryString
					 + ";Key=" + webSocket.PeerKeyStr + ";SubProtocol=" + webSocket.PeerSubProtocolStr + ";Extensions=" 
					+ webSocket.PeerExtensionsStr);
		}
		
		protected void F(Object sender, long connectionId, bool remote, int code)
		{
			// Only the connection id is reported; whether the close was remote, and its code, are
			// not passed on.
			if (emx != null)
				emx.FireNotification("Close", "ConnectionId=" + ZS.rf(connectionId));
		}
		
		protected override SBSSLServer.TElSimpleSSLServer rf()
		{
			SBSSLServer.TElSimpleSSLServer server = base.rf();
			// AllowWebSockets is set on edp after base.rf runs, and the server from base.rf is
			// returned unchanged.
			edp.AllowWebSockets = true;
			return server;
		}
		
		protected override void Ch(Object target, Object extra)
		{
			if (target is dLX)
				emx = ((dLX) target);
		}
		
		protected override void rb()
		{
			edp.OnWebSocketOpenConnection += V;
			edp.OnWebSocketCloseConnection += F;
			edp.OnWebSocketPong += W;
			edp.OnWebSocketTextData += X;
			edp.OnWebSocketBinaryData += g;
			edp.OnAuthAttempt += q;
			edp.OnRequest += D;
		}
		
		protected override void q(Object sender, long connectionId, String httpMethod, String uri, String authMethod, String username, String password, ref bool 
			allow)
		{
			// allow travels to FireAuthAttempt as a bool array and is read back, so the handler's
			// decision is what the server gets; with no sink, the incoming value stands.
			bool[] allowBox = ZS.rq(allow);
			if (emx != null)
				((dLX) emx).FireAuthAttempt(connectionId, httpMethod, uri, authMethod, username, password, allowBox);
			allow = ZS.rC(allowBox);
		}
		
		protected override void D(Object sender, long connectionId, SBHTTPSServer.TElHTTPServerRequestParams requestParams, SBHTTPSServer.TElHTTPServerResponseParams
			 responseParams, ref bool handled)
		{
			bool[] handledBox = ZS.rq(handled);
			if (emx != null)
			{
				// Method value 0 is passed to FireGetRequest, which decides handled. Any other
				// method is answered with 405 Method Not Allowed and marked handled. With no sink,
				// handled is left as it came in.
				if ((int) requestParams.Method == 0)
					((dLX) emx).FireGetRequest(connectionId, requestParams.URL, handledBox);
				else
				{
					responseParams.StatusCode = 405;
					handledBox = ZS.rq(true);
				}
			}
			handled = ZS.rC(handledBox);
		}
		
		protected override String Cw(String name)
		{
			String result = base.Cw(name);
			return result;
		}
		
		protected override void z(String name, String value)
		{
			base.z(name, value);
		}
		
		public dLa(Object owner, Object context) : base(owner, context)
		{
		}
		
		public override void sG()
		{
			base.sG();
		}
		
		public override void ra()
		{
			dLa self = this;
			self.W(0, "CWebSocketServer.BeforeStartServer.HTTPSServer", emv);
			base.ra();
		}
		
		public override void rD()
		{
			dLa self = this;
			self.W(0, "CWebSocketServer.BeforeStopServer.HTTPSServer", emv);
			base.rD();
		}
		
		public override void Cl(long connectionId, String text)
		{
			dLa self = this;
			self.y();
			try
			{
				edp.SendWSText(connectionId, text);
			}
			catch (System.Exception ex)
			{
				dyH.T(ex, "Failed to send data");
			}
		}
		
		public override void Cv(long connectionId, byte[] data)
		{
			dLa self = this;
			self.y();
			try
			{
				edp.SendWSData(connectionId, data);
			}
			catch (System.Exception ex)
			{
				dyH.T(ex, "Failed to send data");
			}
		}
		
		public override bool sp(long connectionId)
		{
			dLa self = this;
			self.y();
			bool result;
			// The result is true only if SendWSPing returns normally; on an exception it is set
			// false and the error goes to dyH.T.
			try
			{
				edp.SendWSPing(connectionId);
				result = true;
			}
			catch (System.Exception ex)
			{
				result = false;
				dyH.T(ex, "Failed to send data");
			}
			
			return result;
		}
		
		/// <summary>
		/// Shared type descriptor for dLa, returned by si.
		/// </summary>
		public class kk : WJ.LM
		{
			internal static readonly dLa.kk l = new dLa.kk();
			
			public kk()
			{
			}
			
			// Type info
			
			public override System.Type sn()
			{
				return typeof(dLa);
			}
			
			public override Object Cq(Object owner, Object context)
			{
				return new dLa(owner, context);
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
			return dLa.kk.l;
		}
	}
}
