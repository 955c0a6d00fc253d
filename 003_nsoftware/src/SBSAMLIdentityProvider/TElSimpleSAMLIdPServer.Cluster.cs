// Written from the callers: the cluster-event settings and the internal-error event that
// TElSimpleSAMLIdPServerSessionThread.Setup hands from the server to each connection's identity provider. No file holds them.
// The settings are held and passed on; nothing in the tree processes cluster events. OnErrorInternal is held on the
// provider; the server's FireErrorInternal reports such an error through the server's OnError.
namespace SBUtils
{
	public delegate void TSBErrorInternalEvent(object Sender, int ErrorCode, string Description);
}

namespace SBSAMLIdentityProvider
{
	public partial class TElSimpleSAMLIdPServer
	{
		protected internal bool FClusterEventsProcessing;
		protected internal object FClusterEventsManager;

		public bool ClusterEventsProcessing { get { return FClusterEventsProcessing; } set { FClusterEventsProcessing = value; } }
		public object ClusterEventsManager { get { return FClusterEventsManager; } set { FClusterEventsManager = value; } }

		public void FireErrorInternal(object Sender, int ErrorCode, string Description)
		{
			if (FOnError != null)
				FOnError(Sender, ErrorCode, Description, true, false);
		}
	}

	public partial class TElSAMLIdentityProvider
	{
		protected internal bool FClusterEventsProcessing;
		protected internal object FClusterEventsManager;
		protected internal SBUtils.TSBErrorInternalEvent FOnErrorInternal;

		public bool ClusterEventsProcessing { get { return FClusterEventsProcessing; } set { FClusterEventsProcessing = value; } }
		public object ClusterEventsManager { get { return FClusterEventsManager; } set { FClusterEventsManager = value; } }
		public event SBUtils.TSBErrorInternalEvent OnErrorInternal { add { FOnErrorInternal += value; } remove { FOnErrorInternal -= value; } }
	}
}
