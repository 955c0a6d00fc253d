/*
 * Turns an HTTPS REST server into a WebSocket server and relays its events to an event sink.
 * CreateServer enables WebSockets on the server. SubscribeServerEvents wires the open, close,
 * pong, text, binary, auth and request events to the handlers here, and each handler forwards to
 * ServerEvents when it is set. Outgoing text, binary and ping frames go to a connection chosen by
 * its id, after CheckActive. A nested descriptor provides the singleton that creates instances and
 * starts or stops the server through the current factory.
 */
using nsoftware.SecureBlackbox;
using System;

namespace nsoftware.SecureBlackbox
{
	public class WebsocketserverAsyncCompletedEventArgs : EventArgs
   {
     internal int _ErrorCode;
     public int ErrorCode { get { return _ErrorCode; } }
     internal string _Description;
     public string Description { get { return _Description; } }
   }
}
namespace CadesSigning
{		
	public class WebSocketServerAdapter : RestServerBase
	{
		protected internal void HandleServerPong(object a, long b)
		{
			// ServerEvents is stored as IServerEvents3 and cast back to IHttpServerEvents2 here;
			// the long argument is passed through unchanged.
			if (ServerEvents != null)
				(ServerEvents as IHttpServerEvents2).FireKeepAliveResponse(b);
		}

		protected internal void HandleServerTextData(object a, long b, string c, bool d)
		{
			if (ServerEvents != null)
				(ServerEvents as IHttpServerEvents2).FireTextData(b, c, d);
		}

		protected internal void HandleServerBinaryData(object a, long b, byte[] c, bool d)
		{
			if (ServerEvents != null)
				(ServerEvents as IHttpServerEvents2).FireBinaryData(b, c, d);
		}

		protected internal void tsbsimpleHttpsWsOpenConnectionEventCallback(object Sender, long ConnectionId, SBWebSocketServer.TElWebSocketServer WSServer)
		{
			// Builds a single semicolon-separated key=value string; for example, connection 7 with
			// no extensions gives
			// ConnectionId=7;QueryString=a=1;Key=...;SubProtocol=chat;Extensions= with the peer
			// values taken from WSServer as they are.
			if (ServerEvents != null)
				ServerEvents.FireNotification("Open", "ConnectionId=" + ErrorUtils.IntToStr(ConnectionId) + ";QueryString=" + WSServer.PeerQueryString + ";Key=" + WSServer.PeerKeyStr + ";SubProtocol=" + WSServer.PeerSubProtocolStr + ";Extensions=" + WSServer.PeerExtensionsStr);
		}

		protected internal void HandleWsCloseConnection(object a, long b, bool c, int d)
		{
			// Only the connection id is reported; the flag and the integer the server passes with
			// the close are not forwarded.
			if (ServerEvents != null)
				ServerEvents.FireNotification("Close", "ConnectionId=" + ErrorUtils.IntToStr(b));
		}

		protected internal override SBSSLServer.TElSimpleSSLServer CreateServer()
		{
			SBSSLServer.TElSimpleSSLServer a;
			a = base.CreateServer();;
			// Enables WebSocket upgrades on the HTTPS server after the base creation step; the
			// server object from base is returned as it is.
			FHTTPSServer.AllowWebSockets = true;			;
			return a;
		}

		protected internal override void AttachEventSink(object a, object b)
		{
			// The as-cast gives null when the sink implements IHttpServerEvents2 but not
			// IServerEvents3, and every handler then forwards nothing; a sink that implements
			// neither interface leaves ServerEvents unchanged.
			if (a is IHttpServerEvents2)
				ServerEvents = (IHttpServerEvents2)a as IServerEvents3;
		}

		protected internal override void SubscribeServerEvents()
		{
			// Every event goes to a handler in this class; the auth and request handlers override
			// base versions.
			FHTTPSServer.OnWebSocketOpenConnection += new SBHTTPSServer.TSBSimpleHTTPSWSOpenConnectionEvent(tsbsimpleHttpsWsOpenConnectionEventCallback);
			FHTTPSServer.OnWebSocketCloseConnection += new SBHTTPSServer.TSBSimpleHTTPSWSCloseConnectionEvent(HandleWsCloseConnection);
			FHTTPSServer.OnWebSocketPong += new SBHTTPSServer.TSBSimpleHTTPSWSPongEvent(HandleServerPong);
			FHTTPSServer.OnWebSocketTextData += new SBHTTPSServer.TSBSimpleHTTPSWSTextDataEvent(HandleServerTextData);
			FHTTPSServer.OnWebSocketBinaryData += new SBHTTPSServer.TSBSimpleHTTPSWSBinaryDataEvent(HandleServerBinaryData);
			FHTTPSServer.OnAuthAttempt += new SBHTTPSServer.TSBSimpleHTTPSServerAuthAttemptEvent(HandleAuthAttempt);
			FHTTPSServer.OnRequest += new SBHTTPSServer.TSBSimpleHTTPSServerRequestEvent(tsbsimpleHttpsServerRequestEventCallback);
		}

		protected internal override void HandleAuthAttempt(object a, long b, string c, string d, string e, string f, string g, ref bool h)
		{
			bool[] i;
			// The ref flag is wrapped in a bool array so the sink can change it in place; the
			// array's value is copied back to h whether or not a sink was called.
			i = ErrorUtils.ToFlagArray(h);
			if (ServerEvents != null)
				(ServerEvents as IHttpServerEvents2).FireAuthAttempt(b, c, d, e, f, g, i);
			h = ErrorUtils.FromFlagArray(i);
		}

		protected internal override void tsbsimpleHttpsServerRequestEventCallback(object Sender, long ConnectionId, SBHTTPSServer.TElHTTPServerRequestParams Request, SBHTTPSServer.TElHTTPServerResponseParams Response, ref bool Handled)
		{
			bool[] a;
			a = ErrorUtils.ToFlagArray(Handled);
			// The else belongs to the method check, so when there is no sink a request keeps its
			// incoming Handled value and gets no 405.
			if (ServerEvents != null)
				if (Request.Method == SBHTTPSCommon.TSBHTTPMethod.hmGet)
					(ServerEvents as IHttpServerEvents2).FireGetRequest(ConnectionId, Request.URL, a);
				else
				{
					// Any method other than GET is answered with 405 Method Not Allowed and marked
					// handled, so the sink only ever receives GET requests.
					Response.StatusCode = 405;
					a = ErrorUtils.ToFlagArray(true);
				};
			Handled = ErrorUtils.FromFlagArray(a);
		}

		protected internal override string GetConfigValue(string a)
		{
			string b;
			b = base.GetConfigValue(a);
			;
			return b;
		}

		protected internal override void SetConfigValue(string a, string b)
		{
			base.SetConfigValue(a, b);
			;
		}

		public WebSocketServerAdapter(object a, object b)
			: base(a, b)
		{
		}

		public override void ReleaseResources()
		{
			base.ReleaseResources();
		}

		public static void StartDefault()
		{
			// StartDefault and StopDefault both go through the shared ServerDescriptor instance.
			StartVia(ServerDescriptor.Instance);
		}

		public static void StopDefault()
		{
			StopVia(ServerDescriptor.Instance);
		}

		public override void StartServer()
		{
			WebSocketServerAdapter a;
			a = this;
			// The hook receives FServer before base starts it; StopServer below runs its hook
			// before the base stop in the same way.
			a.InvokeHook(0, "CWebSocketServer.BeforeStartServer.HTTPSServer", FServer); ;
			base.StartServer();
		}

		public override void StopServer()
		{
			WebSocketServerAdapter a;
			a = this;
			a.InvokeHook(0, "CWebSocketServer.BeforeStopServer.HTTPSServer", FServer); ;
			base.StopServer();
		}

		public override void SendText(long a, string b)
		{
			WebSocketServerAdapter e;
			e = this;
			// CheckActive runs outside the try, so its outcome is never turned into a Failed to
			// send data report.
			e.CheckActive();
			try
			{
				// The first argument picks the connection by id; send failures go to ErrorLogger
				// with the same message used for binary data and ping.
				FHTTPSServer.SendWSText(a, b);
			}
			catch (Exception c)
			{
				ErrorLogger.ReportException(c, "Failed to send data");
			};
		}

		public override void SendData(long a, byte[] b)
		{
			WebSocketServerAdapter e;
			e = this;
			e.CheckActive();
			try
			{
				FHTTPSServer.SendWSData(a, b);
			}
			catch (Exception c)
			{
				ErrorLogger.ReportException(c, "Failed to send data");
			};
		}

		public override bool SendPing(long a)
		{
			WebSocketServerAdapter e;
			e = this;
			e.CheckActive();
			;
			bool b;
			try
			{
				FHTTPSServer.SendWSPing(a);
				// Set to true only when SendWSPing returns without throwing.
				b = true;
			}
			catch (Exception c)
			{
				b = false;
				ErrorLogger.ReportException(c, "Failed to send data");
			}
			return b;
		}

		public override ComponentHost.ValueConverter GetDescriptor()
		{
			return ServerDescriptor.Instance;
		}

		public static void StartVia(ComponentHost.ValueConverter a)
		{
			// Starts through whichever factory RestServerBase.RestServerFactoryBase.Current holds;
			// StopVia stops through it in the same way.
			RestServerBase.RestServerFactoryBase.Current.Start();
		}

		public static void StopVia(ComponentHost.ValueConverter a)
		{
			RestServerBase.RestServerFactoryBase.Current.Stop();
		}

		public class ServerDescriptor : RestServerBase.RestServerFactoryBase
		{
			/// <summary>
			/// Created once by the static constructor; GetDescriptor, StartDefault and StopDefault
			/// all use it.
			/// </summary>
			public static readonly WebSocketServerAdapter.ServerDescriptor Instance;
			protected internal ServerDescriptor()
			{
			}

			static ServerDescriptor()
			{
				Instance = new WebSocketServerAdapter.ServerDescriptor();
			}

			public override Type GetObjectType()
			{
				return typeof(WebSocketServerAdapter);
			}

			public override object CreateInstance(object a, object b)
			{
				return new WebSocketServerAdapter(a, b);
			}

			public override void Start()
			{
				// Hands itself to the static StartVia; Stop does the same with StopVia.
				WebSocketServerAdapter.StartVia(this);
			}

			public override void Stop()
			{
				WebSocketServerAdapter.StopVia(this);
			}
		}
	}
}
