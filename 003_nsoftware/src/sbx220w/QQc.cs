/*
 * Wraps an optional QQK object L and forwards each getter and setter to it. While L is null,
 * getters return 0, an empty string, false or zE.d(), and setters do nothing. The constructor, Lu
 * and DT only drop the reference; d attaches a new one, keeping it only when the argument is a
 * QQK.
 */
using sbv220w;
namespace sbx220w
{
	[zG("SSHTerm", 2384, "")]
	public class QQc : zs
	{
		public QQK L;

		public int DF()
		{
			if (L != null)
			{
				return L.Im();
			}
			return 0;
		}

		public void l(int a)
		{
			if (L != null)
			{
				L.Lh(a);
			}
		}

		public int Dk()
		{
			if (L != null)
			{
				return L.Io();
			}
			return 0;
		}

		public void Q(int a)
		{
			if (L != null)
			{
				L.Ls(a);
			}
		}

		public int DL()
		{
			if (L != null)
			{
				return L.Iu();
			}
			return 0;
		}

		public void f(int a)
		{
			if (L != null)
			{
				L.Lw(a);
			}
		}

		public int DI()
		{
			if (L != null)
			{
				return L.Iy();
			}
			return 0;
		}

		public void M(int a)
		{
			if (L != null)
			{
				L.Le(a);
			}
		}

		public string DD()
		{
			if (L != null)
			{
				return L.Ir();
			}
			return "";
		}

		public void i(string a)
		{
			if (L != null)
			{
				L.LP(a);
			}
		}

		public string DB()
		{
			if (L != null)
			{
				return L.Ij();
			}
			return "";
		}

		public void J(string a)
		{
			if (L != null)
			{
				L.LG(a);
			}
		}

		public string DN()
		{
			if (L != null)
			{
				return L.Ic();
			}
			return "";
		}

		public void Y(string a)
		{
			if (L != null)
			{
				L.LA(a);
			}
		}

		public bool DX()
		{
			if (L != null)
			{
				return L.Iq();
			}
			return false;
		}

		public void n(bool a)
		{
			if (L != null)
			{
				L.Lm(a);
			}
		}

		public byte[] Dv()
		{
			if (L != null)
			{
				return L.Iz();
			}
			return zE.d();
		}

		public void S(byte[] a)
		{
			if (L != null)
			{
				L.Lo(a);
			}
		}

		public QQc()
		{
			L = null;
		}

		public override void Lu()
		{
			L = null;
			base.Lu();
		}

		/// <summary>
		/// Example: calling d with a string leaves L null even if a QQK was attached before,
		/// because DT runs first.
		/// </summary>
		public void d(object a)
		{
			QQc qQc = this;
			qQc.DT();
			if (a is QQK)
			{
				L = ((QQK)a);
			}
		}

		public void DT()
		{
			if (L != null)
			{
				L = null;
			}
		}
	}
}
