// Minimal declaration (issue 21): the first-commit TELWEBSOCKETCLIENT.cs stays out (its base TElWebSocketBase and the
// WebSocket common unit are absent). Only what TElHTTPSClient.StartWS names; making a WebSocket client raises "unsupported",
// so StartWS fails before any request.
namespace SBWebSocketClient
{
	public class TElWebSocketClient : SBBaseClasses.TSBDisposableBase
	{
		public object ParentObject;
		public string ProtocolStr = "";
		public string ExtensionsStr = "";
		public string PeerSubProtocolStr = "";
		public string PeerExtensionsStr = "";

		public TElWebSocketClient()
		{
			throw new System.NotSupportedException("WebSocket clients are not supported (SBWebSocketClient not in the build)");
		}

		public void SetControl(object Control) { throw new System.NotSupportedException("WebSocket clients are not supported"); }

		public class MetaClass
		{
			public static readonly MetaClass Instance = new MetaClass();

			public virtual string CreateWebSocketKey() { throw new System.NotSupportedException("WebSocket clients are not supported"); }

			public virtual string CreateWebSocketAccept(string Key) { throw new System.NotSupportedException("WebSocket clients are not supported"); }
		}
	}
}
