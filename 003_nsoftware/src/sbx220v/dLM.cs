/*
 * Runs a WebSocket client. U opens the connection through the HTTPS client dks, requires a 101
 * status and starts a dLQ thread that owns the receive loop, while W, T and A send text, binary
 * data and pings from the caller's thread. Incoming pong, text and binary frames reach the event
 * sink through handlers attached in v, and the overrides at the top relay TLS and signing
 * callbacks. The sink is set through CE and shared with the dLQ thread. Q, sG and failed connects
 * all go through m, which stops that thread.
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
using SBSimpleSSL;
using SBSSLCommon;
using SBSimpleSSLClient;
using SBHTTPSClient;

namespace sbx220v
{
	public class dLM : MC
	{
		/// <summary>
		/// Event sink set by CE; every handler checks it for null, so events are dropped until one
		/// is attached.
		/// </summary>
		private dLt events;
		
		protected SBWebSocketClient.TElWebSocketClient y;
		
		protected SBSocket.TElSocket eol;
		
		protected dLQ eom;
		
		// Event handlers
		
		protected override void k(String serverHost, String serverIP, bool[] accept)
		{
			if (events != null)
				events.FireTLSCertValidate(serverHost, serverIP, accept);
		}
		
		protected override void E(String operationId, String hashAlgorithm, String pars, String data, String[] signedData)
		{
			if (events != null)
				events.FireExternalSign(operationId, hashAlgorithm, pars, data, signedData);
		}
		
		protected void V(Object sender)
		{
			if (events != null)
				events.FireKeepAliveResponse();
		}
		
		protected void m(Object sender, String text, bool last)
		{
			if (events != null)
				events.FireTextData(text, last);
		}
		
		protected void j(Object sender, byte[] data, bool last)
		{
			if (events != null)
				events.FireBinaryData(data, last);
		}
		
		/// <summary>
		/// Called when dks hands over a WebSocket client; attaching the frame handlers here is what
		/// routes pong, text and binary frames to the sink.
		/// </summary>
		protected void v(Object sender, SBWebSocketClient.TElWebSocketClient webSocketClient, SBHTTPSClient.TElHTTPSClient httpClient)
		{
			webSocketClient.OnPong += V;
			webSocketClient.OnTextData += m;
			webSocketClient.OnBinaryData += j;
		}
		
		/// <summary>
		/// Every redirect is allowed, and newUrl is left as dks supplied it.
		/// </summary>
		protected override void D(Object sender, String url, ref String newUrl, ref bool allow)
		{
			allow = true;
		}
		
		// Private methods
		
		protected void m()
		{
			// Only asks the thread to stop and drops the reference; it does not wait, so the
			// Disconnect event may fire from the thread after this returns.
			if (eom != null)
			{
				eom.Terminate();
				eom = null;
			}
		}
		
		protected override void CE(Object target, Object extra)
		{
			if (target is dLt)
				events = ((dLt) target);
		}
		
		protected override void rE()
		{
			dLM self = this;
			self.P(dks);
			dks.OnRedirection += D;
			dks.OnBeforeWebSocketClientUsed += v;
		}
		
		// Methods
		
		public bool j()
		{
			return eom != null && this.y != null && this.y.Active;
		}
		
		protected override String Cw(String name)
		{
			return base.Cw(name);
		}
		
		protected override void z(String name, String value)
		{
			base.z(name, value);
		}
		
		public dLM(Object owner, Object context) : base(owner, context)
		{
		}
		
		public override void sG()
		{
			dLM self = this;
			self.m();
			base.sG();
		}
		
		public void U(String address)
		{
			dLM self = this;
			if (ZS.sf(address))
				ZS.j(1048577, "No address specified");
			self.R();
			try
			{
				self.W(0, "CWebSocketClient.BeforeConnect.HTTPSClient", dks);
				int statusCode = dks.StartWS(address, out this.y, out eol);
				// 101 is the HTTP Switching Protocols status; any other status becomes the error
				// code passed to ZS.j with "Connection failed".
				if (statusCode != 101)
					ZS.j(statusCode, "Connection failed");
				// The thread receives the WebSocket client, the socket and the sink, and it is
				// started with Resume only after the upgrade succeeded.
				eom = new dLQ(this.y, eol, events);
				eom.Resume();
			}
			catch (Zt)
			{
				// On failure m tears down any thread already started; Zt exceptions are rethrown
				// as they are, and others are handed to dyH.T with a fixed message.
				self.m();
				throw;
			}
			catch (System.Exception ex)
			{
				self.m();
				dyH.T(ex, "Connection failed");
			}
		}
		
		public void Q()
		{
			dLM self = this;
			self.W(0, "CWebSocketClient.BeforeDisconnect.HTTPSClient", dks);
			self.m();
		}
		
		public void W(String text)
		{
			// The check looks at the thread field eom, so ZS.j gets code 1048579 before U has
			// started the thread or after m has dropped it.
			if (eom == null)
				ZS.j(1048579, "The client is not connected");
			try
			{
				this.y.SendText(text);
			}
			catch (System.Exception ex)
			{
				dyH.T(ex, "Failed to send data");
			}
		}
		
		public void T(byte[] data)
		{
			if (eom == null)
				ZS.j(1048579, "The client is not connected");
			try
			{
				this.y.SendData(data);
			}
			catch (System.Exception ex)
			{
				dyH.T(ex, "Failed to send data");
			}
		}
		
		public bool A()
		{
			if (eom == null)
				ZS.j(1048579, "The client is not connected");
			bool result;
			try
			{
				this.y.Ping();
				result = true;
			}
			catch (System.Exception ex)
			{
				result = false;
				dyH.T(ex, "Failed to send data");
			}
			
			return result;
		}
		
		public class kp : MC.nW
		{
			internal static readonly dLM.kp Y = new dLM.kp();
			
			public kp()
			{
			}
			
			// Type info
			
			public override System.Type sn()
			{
				return typeof(dLM);
			}
			
			public override Object Cq(Object owner, Object context)
			{
				return new dLM(owner, context);
			}
		}
		
		public override ZE.LR si()
		{
			return dLM.kp.Y;
		}
	}
}
