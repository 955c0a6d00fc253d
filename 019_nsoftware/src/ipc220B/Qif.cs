/*
 * Stores an algorithm code through x and e. When G is given a different code, it calls OW and then
 * L, and L passes N a size chosen by that code. Here only the TeaAlgorithm setting is handled, and
 * every other setting name goes to the base class.
 */
namespace ipc220B
{
	internal sealed class Qif : ipc220B.Qbv
	{

		public Qif(object b, object g) : base(b, g, 0)
		{
		}

		public void G(int value)
		{
			if (!(x() == value))
			{
				e(value);
				this.OW();
				L();
			}
		}

		public int f()
		{
			return x();
		}

		protected internal override string wX(jAT setting)
		{
			if (setting.B("TeaAlgorithm"))
			{
				if (setting.H()) return OM().ToString() ?? "";
				oc(setting.e());
			}
			else
			{
				return base.wX(setting);
			}
			return "";
		}


		public void L()
		{
			int algorithm = this.f();
			switch (algorithm)
			{
				case 1:
					{
						N(448);
						break;
					}

				case 5:
					{
						N(128);
						break;
					}

				case 6:
					{
						N(2048);
						break;
					}

				case 8:
					{
						N(192);
						break;
					}

				case 7:
					{
						break;
					}
			}
		}
	}
}
