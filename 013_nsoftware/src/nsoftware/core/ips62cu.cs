/*
 * Forwards each overridden ips62c callback to a stored ips62ba, passing the arguments through
 * unchanged.
 */
using nsoftware.core.j2cs;

namespace nsoftware.core
{
	internal class ips62cu : ips62c
	{
		/// <summary>
		/// Set once in the constructor; if it is null, every callback throws
		/// NullReferenceException.
		/// </summary>
		private ips62ba owner;

		internal ips62cu(ips62bh context, object state, ips62ba target) : base(null, state)
		{
			this.owner = target;
		}

		public override void s(ips62t first)
		{
			owner.j(first);
		}

		public override void t(ips62t first, ips62t second)
		{
			owner.b(first, second);
		}

		public override void u(ips62t first)
		{
			owner.k(first);
		}

		public override void v(ips62t first)
		{
			owner.h(first);
		}

		public override void w(ips62t first, ips62b data)
		{
			owner.a(first, data);
		}

		/// <summary>
		/// x and y share one signature but call owner.b and owner.a respectively, so swapping their
		/// bodies would reroute those events.
		/// </summary>
		public override void x(ips62t first, ips62t second, ips62t third, bool flag)
		{
			owner.b(first, second, third, flag);
		}

		public override void y(ips62t first, ips62t second, ips62t third, bool flag)
		{
			owner.a(first, second, third, flag);
		}

		public override void z(ips62t first)
		{
			owner.f(first);
		}

		public override void aa(ips62t first)
		{
			owner.i(first);
		}

		public override void ab(ips62t first, ips62t second)
		{
			owner.a(first, second);
		}

		public override void ac(ips62t first)
		{
			owner.g(first);
		}

	}

}
