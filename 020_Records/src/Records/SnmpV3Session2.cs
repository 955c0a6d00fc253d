/*
 * Session type that passes owner and state to SyncedBase, then calls cT(true).
 */
namespace Records {
	internal sealed class SnmpV3Session2 : SyncedBase
	{
		public SnmpV3Session2(object owner, object state) : base(owner, state)
		{
			cT(true);
		}
	}
} // namespace
