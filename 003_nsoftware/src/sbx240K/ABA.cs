/*
 * Runs one WebSocket client connection on its own thread. It reports the connect to the owner,
 * then polls the socket for incoming data until the thread is terminated or the socket state is no
 * longer 4. It then closes the client and socket and reports the disconnect. ABB creates it with
 * the client, socket and owner and starts it with Resume.
 */
using SBSocket;
using SBStrUtils;
using SBThreading;
using SBWebSocketClient;
using SBWebSocketCommon;
using System;
using System.Threading;

namespace sbx240k
{
	public class ABA : TElThread
	{

		private TElWebSocketClient client;

		private TElSocket socket;

		private ABp owner;

		protected override void Execute() {
			try {
				if (owner != null) {
					string key = "";
					// The Sec-WebSocket-Key is only read when the client's parent is an HTTPS
					// client; otherwise an empty key is reported.
					if (client.ParentObject is SBHTTPSClient.TElHTTPSClient) key = (client.ParentObject as SBHTTPSClient.TElHTTPSClient).GetHeaderByName((client.ParentObject as SBHTTPSClient.TElHTTPSClient).RequestParameters.CustomHeaders, "Sec-WebSocket-Key");
					owner.FireConnect(key, client.ProtocolStr, client.ExtensionsStr);
				}
				while(true) {
					if (!(!(this.Terminated) && (int) socket.State == 4)) {
						break;
					}
					try {
						// CanReceive(0) polls without waiting, and the 50 ms sleep keeps the loop
						// from spinning when nothing has arrived; any error ends the loop.
						if (socket.CanReceive(0)) client.DataAvailable(); else Thread.Sleep(50);
					}
					catch (System.Exception) {
						break;
					}
				}
				try {
					// After the close is started, incoming data keeps being processed while the
					// client stays active, so the peer's close reply can be read before the socket
					// closes; errors here are ignored.
					client.Close(false);
					while(true) {
						if (!(client.Active && (int) socket.State == 4)) {
							break;
						}
						client.DataAvailable();
					}
					socket.Close(false);
				}
				catch (System.Exception) {
				}
			}
			finally {
				object obj = client;
				fo.v(ref obj);
				client = (TElWebSocketClient) obj;
				// Being in finally, the disconnect is reported even when the connect step or the
				// loop throws.
				if (owner != null) owner.FireDisconnect();
			}
		}

		public ABA(TElWebSocketClient client, TElSocket socket, ABp owner) : base(true) {
		    this.client = null;
		    this.socket = null;
		    this.owner = null;
			this.client = client;
			this.socket = socket;
			this.owner = owner;
			this.FreeOnTerminate = true;
		}
		public override SBThreading.TElThread.MetaClass GetMetaClass() => wn.p;

		public new class wn : SBThreading.TElThread.MetaClass
		{

			internal static readonly ABA.wn p;

			public wn() {
			}

			public override System.Type get_ActualType() => typeof(ABA);
			static wn() => p = new ABA.wn();
		}

	}

}
