// Absent from the first commit: members of the SBTCPServer listener the first-commit simple HTTP(S) server calls,
// written from those calls: the connections lock it takes around a connection lookup (many readers, one writer), the
// lookup without the list lock, and registering a connection that has no socket (a request processed in memory).
using SBSharedResource;

namespace SBTCPServer
{
	public partial class TElTCPServer
	{
		protected internal TElSharedResource FConnectionsAccess = new TElSharedResource();

		public TElTCPServerClientThread GetClientThreadByIDNoLock(int ConnectionId)
		{
			return GetClientThreadByID(ConnectionId);
		}

		protected internal void AddConnection(TElTCPServerClientThread Thread)
		{
			lock (FThreads)
				FThreads.Add(Thread);
		}

		protected internal void RemoveConnection(TElTCPServerClientThread Thread)
		{
			lock (FThreads)
				FThreads.Remove(Thread);
		}
	}
}
