// Written from its caller: TElSimpleSAMLServer and TElSimpleSAMLIdPServer override EnsureKeysReady and call
// the base first; the simple SSL server itself prepares no keys there.
namespace SBSSLServer
{
	public partial class TElSimpleSSLServer
	{
		protected internal virtual void EnsureKeysReady()
		{
		}
	}
}
