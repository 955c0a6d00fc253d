/*
 * Declares a handler delegate that takes a sender, a long connection id and a socket.
 */
using System.Runtime.CompilerServices;


namespace SBTCPServer
{
	public delegate void TSBTCPServerConnectEvent(object Sender, long ConnectionId, SBSocket.TElSocket NewSocket);
}
