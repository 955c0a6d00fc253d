/*
 * Connects a KXu transport to an owner of type JrY. It forwards received data, errors and
 * ready-to-send to the owner. It handles three extra settings and calls KXr.H around Pv and Pf
 * when wcv or wcw is non-zero.
 */
namespace zalveZo
{
	internal class KCQ : KXu
	{
		private JrY owner;
		internal KCQ(object obj, object impl)
			: base(impl)
		{
			if ((obj is JrY))
			{
				owner = (JrY)obj;
			}
		}
		protected override string PN()
		{
			return "";
		}

		protected override void Pv()
		{
			base.Pv();
			// Runs after base.Pv but before base.Pf, and swaps the first two arguments between the
			// two calls.
			if (wcv != 0 || wcw != 0)
				KXr.H(null, this.wdb, ref wcx, wcv, ref wcy, wcw);
		}
		protected override void Pf()
		{
			if (wcv != 0 || wcw != 0)
				KXr.H(this.wdb, null, ref wcx, wcv, ref wcy, wcw);
			base.Pf();
		}
		protected internal override string Lm(KQX setting)
		{
			if (setting.s("UseConnection"))
			{
				if (setting.Cq())
				{
					return Pb().ToString() ?? "";
				}
				else
				{
					F(setting.Cd());
				}
			}
			else if (setting.s("AcceptData"))
			{
				if (setting.Cq())
				{
					return CP().ToString() ?? "";
				}
				else
				{
					JJ(setting.Cd());
				}
			}
			else if (setting.s("DataToSend") && !setting.Cq())
			{
				byte[] data = KQJ.ep(setting.Cf());
				J(data);
			}
			else
			{
				return base.Lm(setting);
			}
			return "";
		}

		public override void qC(byte[] data, string sourceAddress, int sourcePort)
		{
			if ((((this.owner != null)) && (this.wjw == null)))
				this.owner.FireDataIn(data, sourceAddress, sourcePort);
		}
		public override void tI(int code, string description)
		{
			if ((this.owner != null))
				this.owner.FireError(code, description);
		}
		public override void hU()
		{
			if ((((this.owner != null)) && (this.wjw == null)))
				this.owner.FireReadyToSend();
		}
	}
}
