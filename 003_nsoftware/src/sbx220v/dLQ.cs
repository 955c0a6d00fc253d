/*
 * Runs the receive loop of a WebSocket client on its own thread. Execute raises Connect and then
 * polls the socket, letting the client process data while the socket state stays 4 and no stop has
 * been requested. After that it closes the WebSocket, keeps processing until the client goes
 * inactive, closes the socket and raises Disconnect. The client, socket and sink come from the
 * constructor, and dLM keeps using the same client for sending from its own thread.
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
using SBThreading;

namespace sbx220v
{
	public class dLQ : SBThreading.TElThread
	{
		// Private fields
		
		private SBWebSocketClient.TElWebSocketClient client;
		
		private SBSocket.TElSocket socket;
		
		private dLt events;
		
		// Main thread code
		
		protected override void Execute()
		{
			dLQ self = this;
			try
			{
				if (this.events != null)
					this.events.FireConnect();
				while (true)
				{
					// A stop request and any socket state other than 4 both end the loop, and a
					// receive error ends it too.
					if (!(self.Terminated == false && (int) socket.State == 4))
					{
						break;
					}
					try
					{
						// We need to read as much as we can, but we cannot have a blocked read, so...
						if (socket.CanReceive(0))
							client.DataAvailable();
						else
							System.Threading.Thread.Sleep(50);
					}
					catch (System.Exception)
					{
						break;
					}
				}
				try
				{
					client.Close(false);
					// After Close(false), DataAvailable keeps being called until the client is no
					// longer Active or the socket leaves state 4, and only then is the socket
					// closed; errors in this shutdown are swallowed.
					while (true)
					{
						if (!(client.Active && (int) socket.State == 4))
						{
							break;
						}
						client.DataAvailable();
					}
					socket.Close(false);
				}
				catch (System.Exception)
				{
				}
			}
			finally
			{
				// This runs even when FireConnect or the loop throws, so Disconnect is raised on
				// every exit path, after the client has been passed to ZS.sh.
				Object obj = client;
				ZS.sh(ref obj);
				client = ((SBWebSocketClient.TElWebSocketClient) obj);
				if (this.events != null)
					this.events.FireDisconnect();
			}
		}
		
		public dLQ(SBWebSocketClient.TElWebSocketClient webSocketClient, SBSocket.TElSocket clientSocket, dLt eventSink) : base(true)
		{
			dLQ self = this;
			client = webSocketClient;
			socket = clientSocket;
			this.events = eventSink;
			// dLM never waits on this object or reuses it after calling Terminate.
			self.FreeOnTerminate = true;
		}
		
		// Define class meta object
		
		public class kF : SBThreading.TElThread.MetaClass
		{
			internal static readonly dLQ.kF p = new dLQ.kF();
			
			public kF()
			{
			}
			
			public override System.Type get_ActualType()
			{
				return typeof(dLQ);
			}
		}
		
		public override SBThreading.TElThread.MetaClass GetMetaClass()
		{
			return dLQ.kF.p;
		}
	}
}
