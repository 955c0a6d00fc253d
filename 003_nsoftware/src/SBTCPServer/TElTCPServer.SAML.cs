// Written from the callers: the SAML servers (TElSimpleSAMLSPServer, TElSimpleSAMLIdPServer and their session
// threads) run a session thread without a socket for their offline operations: they set its Owner and ConnectionId and
// report a failure through HandleException (the server's OnException event).
using System;

namespace SBTCPServer
{
	public partial class TElTCPServer
	{
		protected internal void HandleException(Exception E)
		{
			if (FOnException != null)
				FOnException(this, E);
		}
	}

	public partial class TElTCPServerClientThread
	{
		public TElTCPServer Owner
		{
			get { return FOwner; }
			set { FOwner = value; }
		}
	}
}
