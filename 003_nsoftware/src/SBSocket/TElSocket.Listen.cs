// Written from its callers: the listening TCP side of TElSocket that the browser redirect receivers
// (SBSimpleOAuth2, SBOAuth2) and the FTPS client's active-mode data connection (SBSimpleFTPS) name. State: 3 bound,
// 5 listening (TSBSocketState.lisListening), 4 connected once a connection is accepted: the accepted connection takes
// the listening socket's place (each caller serves one peer a socket).
using System.Net;
using System.Net.Sockets;

namespace SBSocket
{
	public partial class TElSocket
	{
		TElClientSocketBinding FListenBinding = new TElClientSocketBinding();
		public TElClientSocketBinding ListenBinding { get { return FListenBinding; } }

		/// <summary>Binds a stream socket to ListenBinding (its address and port or port range, see Bind(Outgoing)); 0 on success.</summary>
		public int Bind()
		{
			int R = Bind(false);
			if (R == 0)
				FState = 3;
			return R;
		}

		public int Listen()
		{
			try
			{
				FSocket.Listen(1);
			}
			catch (SocketException E)
			{
				return ErrorOf(E);
			}
			FState = TSBSocketState.lisListening;
			return 0;
		}

		/// <summary>Waits up to Timeout ms (-1: no limit) for a connection to accept.</summary>
		public bool CanAccept(int Timeout)
		{
			return FState == TSBSocketState.lisListening && CanReceive(Timeout);
		}

		/// <summary>Accepts a connection (waiting up to Timeout ms when positive) in place of the listening socket; 0 on success.</summary>
		public int Accept(int Timeout)
		{
			if (Timeout > 0 && !CanAccept(Timeout))
				return (int)SocketError.TimedOut;
			try
			{
				Socket Accepted = FSocket.Accept();
				FSocket.Close();
				FSocket = Accepted;
			}
			catch (SocketException E)
			{
				return ErrorOf(E);
			}
			FState = TSBSocketState.lisConnectedConnected;
			FRemoteIPAddress = ((IPEndPoint)FSocket.RemoteEndPoint).Address.ToString();
			return 0;
		}
	}
}
