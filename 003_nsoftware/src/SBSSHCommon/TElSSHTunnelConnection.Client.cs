// Written from its callers (the SSH client unit SBSSHClient): the tunnel a client channel was opened for.
// Additive partial of SBSSHCommon/TElSSHTunnelConnection.cs.
namespace SBSSHCommon
{
	public partial class TElSSHTunnelConnection
	{
		protected internal TElCustomSSHTunnel FTunnel;

		public TElCustomSSHTunnel Tunnel { get { return FTunnel; } set { FTunnel = value; } }
		/// <summary>A channel error (held: the client raises none of its own).</summary>
		public TSSHErrorEvent OnError { get; set; }
		public bool HasUnsentData { get { return GetHasUnsentData(); } }

		/// <summary>Closes this end of the channel (after its buffered data when FlushCachedData).</summary>
		public void CloseLocal(bool FlushCachedData)
		{
			if (FParent != null)
				FParent.CloseTunnel(this, FlushCachedData);
		}
	}
}
