// Absent from the first commit: the WebSocket server unit's TElWebSocketServer, written from its callers (the
// simple HTTP(S) server's open-connection event, Core.WebSocketServerHost): the server side of the RFC 6455 framing base
// (Mode 1: frames go out unmasked) over the HTTP connection that was upgraded, with the peer's handshake values. Frames go
// out through Send, the connection is closed through CloseControl (both given by the connection thread).
using System;
using SBWebSocketCommon;

namespace SBWebSocketServer
{
	public class TElWebSocketServer : TElWebSocketBase
	{
		public string PeerQueryString = "";
		public string PeerKeyStr = "";
		public Action<byte[]> Send;
		public Action<bool> CloseControl;

		public TElWebSocketServer()
		{
			Mode = 1;
			FActive = true;
		}

		protected internal override void OptionNotFound()
		{
			DoCloseConnection(false, 1010);
		}

		protected internal override void IntDoSend(byte[] Buffer)
		{
			Send(Buffer);
		}

		protected internal override void IntCloseControl(bool Silent)
		{
			CloseControl(Silent);
		}
	
		public override TElWebSocketBase.MetaClass GetMetaClass()
		{
			return TElWebSocketServer.MetaClass.Instance;
		}

		public new class MetaClass : TElWebSocketBase.MetaClass
		{
			public static readonly TElWebSocketServer.MetaClass Instance = new TElWebSocketServer.MetaClass();

			public override Type ActualType()
			{
				return typeof(TElWebSocketServer);
			}

			public override object @new()
			{
				return new TElWebSocketServer();
			}

			// The server side runs over its upgraded HTTP connection, not over a TLS client control.
			public override object @new(SBSSLCommon.TElSSLClass Control)
			{
				throw new EElWebSocketException("The WebSocket server runs over its HTTP connection");
			}
		}
	}
}
