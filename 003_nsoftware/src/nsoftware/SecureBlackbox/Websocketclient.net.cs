/*
 * Wraps an HTTPS client so it can open a WebSocket connection and run a background receive loop.
 * Connect performs the upgrade through FClient.StartWS, keeps the WebSocket client and socket it
 * returns, and starts a WebSocketReceiveLoop. Incoming pong, text and binary frames reach the
 * Handle methods through events attached when the HTTP client hands over its WebSocket client, and
 * those methods forward them to the event sink. The Reader field also serves as the connected
 * state: sending, Ping and IsConnected all test it, while Disconnect and ReleaseResources clear
 * it.
 */
using nsoftware.SecureBlackbox;
using System;

namespace nsoftware.SecureBlackbox
{
	public class WebsocketclientAsyncCompletedEventArgs : EventArgs
   {
     internal int _ErrorCode;
     public int ErrorCode { get { return _ErrorCode; } }
     internal string _Description;
     public string Description { get { return _Description; } }
   }
}
namespace CadesSigning
{		
	public class WebSocketClientAdapter : ClientComponentBase
	{
		/// <summary>
		/// Receives every event this adapter forwards. It stays null until AttachEventSink is given
		/// an object implementing IWebSocketEvents, and each handler checks it, so events that
		/// arrive earlier are dropped.
		/// </summary>
		internal IWebSocketEvents EventSink;
		protected internal override void OnTlsCertValidate(string a, string b, bool[] c)
		{
			if (EventSink != null)
				EventSink.FireTLSCertValidate(a, b, c);
		}

		protected internal override void OnExternalSign(string a, string b, string c, string d, string[] e)
		{
			if (EventSink != null)
				EventSink.FireExternalSign(a, b, c, d, e);
		}

		/// <summary>
		/// Set by Connect through StartWS and used by the send and ping methods and by IsConnected.
		/// </summary>
		protected internal SBWebSocketClient.TElWebSocketClient FWSClient;
		protected internal SBSocket.TElSocket FWSSocket;
		/// <summary>
		/// Non-null only from a successful handshake in Connect until ReleaseReader runs; SendText,
		/// SendData and Ping treat null as not connected.
		/// </summary>
		protected internal WebSocketReceiveLoop Reader;
		protected internal void HandlePong(object a)
		{
			if (EventSink != null)
				EventSink.FireKeepAliveResponse();
		}

		protected internal void HandleTextData(object a, string b, bool c)
		{
			if (EventSink != null)
				EventSink.FireTextData(b, c);
		}

		protected internal void HandleBinaryData(object a, byte[] b, bool c)
		{
			if (EventSink != null)
				EventSink.FireBinaryData(b, c);
		}

		protected internal void tsbhttpBeforeWebSocketClientUsedEventCallback(object Sender, SBWebSocketClient.TElWebSocketClient WSClient, SBHTTPSClient.TElHTTPSClient HTTPClient)
		{
			// Subscribed on each WebSocket client the HTTP client hands out, so frames from that
			// connection arrive at the Handle methods above.
			WSClient.OnPong += new SBWebSocketCommon.TSBWSPongEvent(HandlePong);
			WSClient.OnTextData += new SBWebSocketCommon.TSBWSTextDataEvent(HandleTextData);
			WSClient.OnBinaryData += new SBWebSocketCommon.TSBWSBinaryDataEvent(HandleBinaryData);
		}

		protected internal override void HandleRedirection(object a, string b, ref string c, ref bool d)
		{
			// Sets the ref flag to true for every redirection, whatever the target in c.
			d = true;
		}

		protected internal void ReleaseReader()
		{
			if (Reader != null)
			{
				// Terminate runs before the field is cleared; a second call finds null and does
				// nothing.
				Reader.Terminate();
				Reader = null;
			}
		}

		protected internal override void AttachEventSink(object a, object b)
		{
			if (a is IWebSocketEvents)
			{
				EventSink = (IWebSocketEvents)a;
			}
		}

		protected internal override void SetupClientEvents()
		{
			WebSocketClientAdapter a;
			a = this;
			a.SetupHTTPClientEvents(FClient);
			FClient.OnRedirection += new SBHTTPSClient.TSBHTTPRedirectionEvent(HandleRedirection);
			// Without this subscription the frame handlers would never be attached, and no data
			// events would reach the sink.
			FClient.OnBeforeWebSocketClientUsed += new SBHTTPSClient.TSBHTTPBeforeWebSocketClientUsedEvent(tsbhttpBeforeWebSocketClientUsedEventCallback);
		}

		public bool IsConnected()
		{
			bool a;
			// True only when a receive loop exists and the WebSocket client reports Active; after
			// Disconnect, Reader is null, so this returns false.
			a = ((Reader != null) && (FWSClient != null)) && FWSClient.Active;
			;
			return a;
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

		public WebSocketClientAdapter(object a, object b)
			: base(a, b)
		{
		}

		public override void ReleaseResources()
		{
			WebSocketClientAdapter a;
			a = this;
			a.ReleaseReader();
			base.ReleaseResources();
		}

		public void Connect(string a)
		{
			WebSocketClientAdapter g;
			g = this;
			// An empty address is reported as an error before PrepareClient runs.
			if (ErrorUtils.IsEmpty(a))
				ErrorUtils.RaiseError(1048577, "No address specified");
			g.PrepareClient();;
			try
			{
				g.InvokeHook(0, "CWebSocketClient.BeforeConnect.HTTPSClient", FClient);
				int b;
				b = FClient.StartWS(a, out FWSClient, out FWSSocket); ;
				// 101 is the HTTP Switching Protocols status that completes a WebSocket upgrade;
				// any other status, such as 404, is passed on as the error code itself.
				if (b != 101)
					ErrorUtils.RaiseError(b, "Connection failed");
				// The loop is created only after the handshake succeeds; it gets the same client,
				// socket and sink, and Resume starts it.
				Reader = new WebSocketReceiveLoop(FWSClient, FWSSocket, EventSink);
				Reader.Resume();
			}
			catch (BlackboxException)
			{
				// Both catch paths release any reader, so a failed connect leaves IsConnected
				// false; library exceptions are rethrown unchanged, and any other exception goes
				// to ErrorLogger.
				g.ReleaseReader();
				throw;
			}
			catch (Exception d)
			{
				g.ReleaseReader();
				ErrorLogger.ReportException(d, "Connection failed");
			};
		}

		public void Disconnect()
		{
			WebSocketClientAdapter a;
			a = this;
			// The hook sees FClient before the receive loop is terminated.
			a.InvokeHook(0, "CWebSocketClient.BeforeDisconnect.HTTPSClient", FClient); ;
			a.ReleaseReader();
		}

		public void SendText(string a)
		{
			if (Reader == null)
				ErrorUtils.RaiseError(1048579, "The client is not connected");
			try
			{
				FWSClient.SendText(a);
			}
			catch (Exception b)
			{
				ErrorLogger.ReportException(b, "Failed to send data");
			};
		}

		public void SendData(byte[] a)
		{
			if (Reader == null)
				ErrorUtils.RaiseError(1048579, "The client is not connected");
			try
			{
				FWSClient.SendData(a);
			}
			catch (Exception b)
			{
				ErrorLogger.ReportException(b, "Failed to send data");
			};
		}

		public bool Ping()
		{
			if (Reader == null)
				ErrorUtils.RaiseError(1048579, "The client is not connected");
			;
			bool a;
			try
			{
				FWSClient.Ping();
				// The flag is set to true only after FWSClient.Ping returns without throwing; on
				// failure it is set to false before the exception is reported.
				a = true;
			}
			catch (Exception b)
			{
				a = false;
				ErrorLogger.ReportException(b, "Failed to send data");
			}
			return a;
		}

		public override ComponentHost.ValueConverter GetDescriptor()
		{
			// Returns the shared descriptor created once in the static constructor below.
			return WebSocketClientAdapter.ClientDescriptor.Instance;
		}

		public class ClientDescriptor : ClientComponentBase.ClientDescriptorBase
		{
			public static readonly WebSocketClientAdapter.ClientDescriptor Instance;
			protected internal ClientDescriptor()
			{
			}

			static ClientDescriptor()
			{
				Instance = new WebSocketClientAdapter.ClientDescriptor();
			}

			public override Type GetObjectType()
			{
				return typeof(WebSocketClientAdapter);
			}

			public override object CreateInstance(object a, object b)
			{
				return new WebSocketClientAdapter(a, b);
			}
		}
	}
}
