/*
 * Session type that passes owner and state to TrackedBase, then calls cT(true).
 */
namespace Records {
	internal sealed class SnmpV2cSession : TrackedBase
	{
		public SnmpV2cSession(object owner, object state) : base(owner, state)
		{
			cT(true);
		}
	}
} // namespace
