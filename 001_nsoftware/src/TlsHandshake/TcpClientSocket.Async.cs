using System.Threading.Tasks;

namespace TlsHandshake
{
	// TcpClientSocket members the asynchronous channel (ProxyTunnel) calls, under the names it calls them.
	internal partial class TcpClientSocket
	{
		// A socket that is bound but not connected waits for an incoming connection (a firewall BIND).
		public bool IsListening()
		{
			System.Net.Sockets.Socket socket = ActiveSocket;
			return socket != null && socket.IsBound && !socket.Connected;
		}

		public bool IsShuttingDown()
		{
			return ShutdownState == StateDraining;
		}

		public bool IsClosed()
		{
			return IsDisconnected();
		}

		// The connection's identity: the socket in use, null when there is none.
		public object CurrentOperation()
		{
			return GetSocket();
		}

		// An aborted transport drops the socket errors its close raises.
		public void SetAborted(bool value)
		{
			IgnoreSocketErrors = value;
		}

		public Task CloseAsync()
		{
			return OnCloseAsync();
		}
	}
}
