using System;
using SBHTTPSCommon;
using SBHTTPSServer;
using SBWebSocketServer;
namespace Core
{
	///<summary>
	///The class defines a simple HTTPS server with the WebSocket support.
	///</summary>
	///<remarks>
	///<para>The component can be used to process messages from the clients via the WebSocket channel. It for
	///example allows creating interactive web applications which are able to send and receive real-time
	///notifications at high rates. A typical usage scenario includes an environment where client subscribe to
	///a particular real-time event, and the server is willing to notify them immediately upon its occurrence.</para>
	///</remarks>
	public class WebSocketServerHost : HttpsServerComponent
	{
		
		
		
		#region Event Handlers
		internal void Initialize()
		{
		}
		
		/// <summary>
		/// Fired when a client answers a ping. Without an event sink the pong is dropped silently,
		/// the same as every other handler here.
		/// </summary>
		protected internal void HandlePong(object sender, long connectionId)
		{
			if (EventSink != null)
			{
				(EventSink as IHttpServerEvents).FireKeepAliveResponse(connectionId);
			}
		}
		/// <summary>
		/// The last flag is passed through as given, so a message split over several frames reaches
		/// the host as several calls, and only the final call has last set to true.
		/// </summary>
		protected internal void HandleTextData(object sender, long connectionId, string text, bool last)
		{
			if (EventSink != null)
			{
				(EventSink as IHttpServerEvents).FireTextData(connectionId, text, last);
			}
		}
		/// <summary>
		/// Binary frames follow the same fragment rule as text frames. The data array is handed to
		/// the sink without being copied.
		/// </summary>
		protected internal void HandleBinaryData(object sender, long connectionId, byte[] data, bool last)
		{
			if (EventSink != null)
			{
				(EventSink as IHttpServerEvents).FireBinaryData(connectionId, data, last);
			}
		}
		/// <summary>
		/// Raises two events for one connect: a generic "Open" notification whose payload is
		/// semicolon-separated key=value pairs, then the typed connect event. Any value that itself
		/// contains a semicolon makes that payload ambiguous to split.
		/// </summary>
		protected internal void tsbsimpleHttpsWsOpenConnectionEventCallback(object Sender, long ConnectionId, SBWebSocketServer.TElWebSocketServer WSServer)
		{
			if (EventSink != null)
			{
				// Example payload:
				// "ConnectionId=7;QueryString=a=1;Key=...;SubProtocol=chat;Extensions=". The order
				// of the pairs is fixed by this concatenation, so a host that parses the text
				// depends on it.
				EventSink.FireNotification("Open", "ConnectionId=" + ValueUtilities.LongToString(ConnectionId) + ";" +
				"QueryString=" + WSServer.PeerQueryString + ";" +
				"Key=" + WSServer.PeerKeyStr + ";" +
				"SubProtocol=" + WSServer.PeerSubProtocolStr + ";" +
				"Extensions=" + WSServer.PeerExtensionsStr);
				(EventSink as IHttpServerEvents).FireWebSocketConnect(ConnectionId, WSServer.PeerQueryString, WSServer.PeerKeyStr, WSServer.PeerSubProtocolStr, WSServer.PeerExtensionsStr);
			}
		}
		/// <summary>
		/// byPeer and closeCode are not forwarded, so the host cannot tell which side closed the
		/// connection or why.
		/// </summary>
		protected internal void HandleCloseConnection(object sender, long connectionId, bool byPeer, int closeCode)
		{
			if (EventSink != null)
			{
				// The "Close" notification carries only the connection id, in the same key=value
				// form as "Open".
				EventSink.FireNotification("Close", "ConnectionId=" + ValueUtilities.LongToString(connectionId));
				(EventSink as IHttpServerEvents).FireWebSocketDisconnect(connectionId);
			}
		}
		/// <summary>
		/// The base server is built first, and WebSockets are switched on afterwards. This assumes
		/// that base.CreateServer has already assigned FHTTPSServer, because the flag is set on
		/// that field and not on the returned object.
		/// </summary>
		protected internal override SBSSLServer.TElSimpleSSLServer CreateServer()
		{
			SBSSLServer.TElSimpleSSLServer result = base.CreateServer();
			FHTTPSServer.AllowWebSockets = true;
			return result;
		}
		protected internal override void SetEventSink(object owner, object container)
		{
			// An owner that does not implement IHttpServerEvents leaves EventSink unchanged, and
			// every handler above then skips its events.
			if (owner is IHttpServerEvents)
			{
				// The sink is stored as IConnectionEvents, and each handler casts it back to
				// IHttpServerEvents. Both casts depend on this owner check having passed.
				EventSink = (IHttpServerEvents)owner as IConnectionEvents;
			}
		}
		/// <summary>
		/// This is the only place where handlers are attached, and no code shown here detaches
		/// them. Subscribing twice would therefore deliver every event twice.
		/// </summary>
		protected internal override void SubscribeServerEvents()
		{
			FHTTPSServer.OnWebSocketOpenConnection += new TSBSimpleHTTPSWSOpenConnectionEvent(tsbsimpleHttpsWsOpenConnectionEventCallback);
			FHTTPSServer.OnWebSocketCloseConnection += new TSBSimpleHTTPSWSCloseConnectionEvent(HandleCloseConnection);
			FHTTPSServer.OnWebSocketPong += new TSBSimpleHTTPSWSPongEvent(HandlePong);
			FHTTPSServer.OnWebSocketTextData += new TSBSimpleHTTPSWSTextDataEvent(HandleTextData);
			FHTTPSServer.OnWebSocketBinaryData += new TSBSimpleHTTPSWSBinaryDataEvent(HandleBinaryData);
			FHTTPSServer.OnAuthAttempt += new TSBSimpleHTTPSServerAuthAttemptEvent(HandleAuthAttempt);
			FHTTPSServer.OnRequest += new TSBSimpleHTTPSServerRequestEvent(tsbsimpleHttpsServerRequestEventCallback);
		}
		/// <summary>
		/// The ref flag is wrapped in a one-element array so that the sink can change it. Whatever
		/// value the array holds after the event becomes the final decision.
		/// </summary>
		protected internal override void HandleAuthAttempt(object sender, long connectionId, string httpMethod, string uri, string authMethod, string username, string password, ref bool allow)
		{
			// With no sink, allow returns unchanged, so the server's own default decides the
			// login.
			bool[] allowed = ValueUtilities.PackBool(allow);
			if (EventSink != null)
			{
				(EventSink as IHttpServerEvents).FireAuthAttempt(connectionId, httpMethod, uri, authMethod, username, password, allowed);
			}

			allow = ValueUtilities.UnpackBool(allowed);
		}
		/// <summary>
		/// Only GET requests reach the host. Any other method gets status 405 and is marked handled
		/// here, without the host being asked.
		/// </summary>
		protected internal override void tsbsimpleHttpsServerRequestEventCallback(object Sender, long ConnectionId, SBHTTPSServer.TElHTTPServerRequestParams Request, SBHTTPSServer.TElHTTPServerResponseParams Response, ref bool Handled)
		{
			bool[] handled = ValueUtilities.PackBool(Handled);
			if (EventSink != null)
			{
				// When there is no sink, non-GET requests are not rejected either, and Handled
				// keeps the value the server passed in.
				if (Request.Method == SBHTTPSCommon.TSBHTTPMethod.hmGet)
				{
					(EventSink as IHttpServerEvents).FireGetRequest(ConnectionId, Request.URL, handled);
				}
				else
				{
					Response.StatusCode = 405;
					handled = ValueUtilities.PackBool(true);
				}
			}

			Handled = ValueUtilities.UnpackBool(handled);
		}
		#endregion
		
		
		
		#region Class-Specific Property Parameters
		/// <summary>
		/// Returns the value the base class holds for the key.
		/// </summary>
		protected internal override string GetConfig(string Index)
		{
			string result = base.GetConfig(Index);
			return result;
		}
		protected internal override void SetConfig(string Index, string value)
		{
			base.SetConfig(Index, value);
		}
		/// <summary>
		/// The base state must be cleared before Initialize runs, so that re-initialisation starts
		/// from the cleared state.
		/// </summary>
		protected internal override void ClearState()
		{
			base.ClearState();
			Initialize();
		}
		#endregion
		
		
		
		#region Constructor
		public WebSocketServerHost(object owner, object container) : base(owner, container)
		{
			Initialize();
		}
		#endregion
		
		
		
		#region Destructor
		public override void DisposeManaged()
		{
			base.DisposeManaged();
		}
		#endregion
		
		
		
		
		/// <summary>
		/// Both Register and Unregister pass this class's factory, but RegisterDescriptor ignores
		/// its argument and acts on the base factory.
		/// </summary>
		public static void Register()
		{
			RegisterDescriptor(WebSocketServerHostFactory.Instance68);
		}
		public static void Unregister()
		{
			UnregisterDescriptor(WebSocketServerHostFactory.Instance68);
		}
		
		
		
		
		/// <summary>
		/// A single shared factory, created in the static constructor, lets the component be
		/// created by type without calling its constructor directly.
		/// </summary>
		public class WebSocketServerHostFactory : HttpsServerComponent.ComponentFactory
		{
			public static readonly WebSocketServerHostFactory Instance68;
			
			protected internal WebSocketServerHostFactory()
			{
			}
			
			static WebSocketServerHostFactory()
			{
				Instance68 = new WebSocketServerHostFactory();
			}
			
			public override Type GetComponentType()
			{
				return typeof(WebSocketServerHost);
			}
			
			
			
			
			public override object CreateComponent(object owner, object container)
			{
				return new WebSocketServerHost(owner, container);
			}
			
			/// <summary>
			/// Open2 and Close2 forward to the static helpers, which in turn open or close the base
			/// factory.
			/// </summary>
			public override void Open2()
			{
				WebSocketServerHost.RegisterDescriptor(this);
			}
			
			public override void Close2()
			{
				WebSocketServerHost.UnregisterDescriptor(this);
			}
		}
		
		
		
		/// <summary>
		/// This method commences HTTPS server operations.
		/// </summary>
		public override void Start()
		{
			// The intercept is raised before the base start, so a handler can adjust FServer while
			// the server is not yet running.
			RaiseIntercept(0, "CWebSocketServer.BeforeStartServer.HTTPSServer", FServer);

			base.Start();
		}
		
		
		/// <summary>
		/// This method instructs HTTPS server to cease its operation.
		/// </summary>
		public override void Stop()
		{
			// Raised before the base stop, while the server is still active.
			RaiseIntercept(0, "CWebSocketServer.BeforeStopServer.HTTPSServer", FServer);
			
			base.Stop();
		}

		/// <summary>
		/// Sends a text data frame to the client via the established WebSocket connection.
		/// </summary>
		/// <remarks>
		/// This method can be used to send a text message to the designated client via the established WebSocket connection.
		/// </remarks>
		/// <seealso cref="SendDataTo">SendDataTo</seealso>
		/// <seealso cref="SendKeepAlive">SendKeepAlive</seealso>
		public override void SendTextTo(long aConnectionId, string aData)
		{
			// Throws if the server is not active, before any frame is built.
			RequireActive();
			
			try
			{
				FHTTPSServer.SendWSText(aConnectionId, aData);
			}
			catch (System.Exception ex)
			{
				// Any failure, including an unknown connection id, is rethrown with the message
				// "Failed to send data" wrapping the original exception.
				StreamUtils.ThrowWithMessage(ex, "Failed to send data");
			}
		}

		/// <summary>
		/// Sends a binary data frame to the client via the established WebSocket connection.
		/// </summary>
		/// <remarks>
		/// This method can be used to send an arbitrary binary message to the designated client via the established WebSocket connection.
		/// </remarks>
		/// <seealso cref="SendTextTo">SendTextTo</seealso>
		/// <seealso cref="SendKeepAlive">SendKeepAlive</seealso>
		public override void SendDataTo(long aConnectionId, byte[] aData)
		{
			RequireActive();
			
			try
			{
				FHTTPSServer.SendWSData(aConnectionId, aData);
			}
			catch (System.Exception ex)
			{
				StreamUtils.ThrowWithMessage(ex, "Failed to send data");
			}
		}

		/// <summary>
		/// Sends a PING control frame message to the client via the established WebSocket connection.
		/// </summary>
		/// <remarks>
		/// This method can be used to send a PING request to the designated client via the established WebSocket connection.
		/// </remarks>
		/// <seealso cref="SendTextTo">SendTextTo</seealso>
		/// <seealso cref="SendDataTo">SendDataTo</seealso>
		public override bool SendKeepAlive(long aConnectionId)
		{
			// Throws if the server is not active.
			RequireActive();
			bool sent;
			
			try
			{
				FHTTPSServer.SendWSPing(aConnectionId);
				sent = true;
			}
			catch (System.Exception ex)
			{
				// This assignment is never seen by callers, because the next line rethrows. The
				// method therefore either returns true or throws.
				sent = false;
				StreamUtils.ThrowWithMessage(ex, "Failed to send data");
			}
			return sent;
		}

		/// <summary>
		/// The converter is the same shared factory that is used for registration.
		/// </summary>
		public override ComponentBase.ValueConverter GetConverter()
		{
			return WebSocketServerHostFactory.Instance68;
		}
		
		
		/// <summary>
		/// The descriptor parameter is not used. Registration always opens the base HTTPS factory
		/// instance.
		/// </summary>
		public static void RegisterDescriptor(ComponentBase.ValueConverter descriptor)
		{
			HttpsServerComponent.ComponentFactory.Instance38.Open2();
		}
		
		
		public static void UnregisterDescriptor(ComponentBase.ValueConverter descriptor)
		{
			HttpsServerComponent.ComponentFactory.Instance38.Close2();
		}
		


	}
}
