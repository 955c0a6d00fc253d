/*
 * A background thread that reads for a WebSocket client: it first reports a connect event carrying
 * the request's Sec-WebSocket-Key header, then polls the socket and passes incoming data to the
 * client until the thread is terminated or the socket disconnects. It then asks the client to
 * close, closes the socket, disposes the client and always reports a disconnect.
 */
using System;
using SBSocket;
using SBWebSocketClient;
using SBThreading;
using System.Threading;
namespace Core
{
	public class WebSocketReaderThread : TElThread
	{
		internal TElWebSocketClient FWSClient;
		internal TElSocket FSocket;
		internal IWebSocketEvents Sink;
		protected internal override void Execute()
		{
			var g = this;
			try {
				if(Sink != null)
				{
					string key = "";
					// The key stays empty unless the client's parent is an HTTPS client, whose
					// custom request headers supply it.
					if(FWSClient.ParentObject is SBHTTPSClient.TElHTTPSClient) {
						key = (FWSClient.ParentObject as SBHTTPSClient.TElHTTPSClient).GetHeaderByName((FWSClient.ParentObject as SBHTTPSClient.TElHTTPSClient).RequestParameters.CustomHeaders, "Sec-WebSocket-Key");
					}
					Sink.FireConnect(key, FWSClient.ProtocolStr, FWSClient.ExtensionsStr);
				}
				while(!g.Terminated && FSocket.State == SBSocket.TSBSocketState.ssConnected)
				{
					try {
						if(FSocket.CanReceive(0))
						{
							FWSClient.DataAvailable();
						}
						else
						{
							// A zero-timeout check returned nothing readable, so sleeping 50 ms
							// keeps the loop from spinning.
							Thread.Sleep(50);
						}
					}
					catch(Exception)
					{
						// Any receive error ends polling and falls through to shutdown.
						break;
					}
				}

				try {
					FWSClient.Close(false);
					// Keeps feeding data to the client after Close until it goes inactive or the
					// socket drops.
					while(FWSClient.Active && FSocket.State == SBSocket.TSBSocketState.ssConnected)
					{
						FWSClient.DataAvailable();
					}
					FSocket.Close(false);
				}
				catch(Exception)
				{
				}
			}
			finally {
				object client = FWSClient;
				ValueUtilities.DisposeAndNull(ref client);
				FWSClient = (TElWebSocketClient)client;
				if(Sink != null)
				{
					Sink.FireDisconnect();
				}
			}
		}
		public WebSocketReaderThread(TElWebSocketClient WSClient, TElSocket Socket, IWebSocketEvents Sink) : base(true)
		{
			var self = this;
			FWSClient = WSClient;
			FSocket = Socket;
			this.Sink = Sink;
			self.FreeOnTerminate = true;
		}
		public class ReaderMetaClass : TElThread.MetaClass
		{
			public static readonly ReaderMetaClass Instance;
			protected internal ReaderMetaClass()
			{
			}
			static ReaderMetaClass()
			{
				Instance = new ReaderMetaClass();
			}
			public override Type ActualType()
			{
				return typeof(WebSocketReaderThread);
			}
			public Object Create(TElWebSocketClient WSClient, TElSocket Socket, IWebSocketEvents Sink)
			{
				return new WebSocketReaderThread(WSClient, Socket, Sink);
			}
		}

		public override TElThread.MetaClass GetMetaClass()
		{
			return ReaderMetaClass.Instance;
		}
	}
}
