namespace TlsHandshake
{
	internal abstract partial class SocketConnectionBase
	{
		// The transport works under its channel's lock.
		private void _XHj(ProxyTunnel session)
		{
			SetSyncRoot(session.GetSyncRoot());
		}
	}
}
