/*
 * Holds one record of SSH session details: algorithm names, assorted integers and strings, two
 * long values and a string that a QQn handler L may refresh. Algorithm names are filled by
 * indexing the SBSSHConstants SSH2 cipher, MAC, compression, key-exchange and public-key string
 * tables with a short. Reads through oo, oa and of invoke L first, passing B, edp and F by
 * reference, so the handler sets their values at read time. The SpecialName methods forward to the
 * plain accessors, and ko copies another record.
 */
using System;
using sbv220w;
using System.Net.Sockets;
namespace sbx220w
{
	[zG("SSHInfo", 2352, "")]
	public class QQO : zs
	{
		/// <summary>
		/// Not set by the constructor and not copied by ko; pV is the only method here that adds to
		/// it.
		/// </summary>
		public QQn L;

		public string P;

		public string D;

		public int v;

		public int e;

		public string y;

		public string n;

		public string r;

		public int edl;

		public string m;

		public string J;

		public int j;

		public string edm;

		public int c;

		public string G;

		public string X;

		public string edn;

		/// <summary>
		/// Read through Z, which gives 1 for 1 and 2 for any other value; the constructor starts it
		/// at 2.
		/// </summary>
		public short edo;

		public string T;

		public long B;

		public long edp;

		public string q;

		public string F;

		/// <summary>
		/// Accessor names are shared across unrelated fields: M() reads y but M(string) writes r,
		/// x() reads edm but x(string) writes J, and p() reads c but p(int) writes v, so match by
		/// parameter list when editing.
		/// </summary>
		public string S()
		{
			return P;
		}

		public string a()
		{
			return D;
		}

		public int f()
		{
			return v;
		}

		public void p(int h)
		{
			v = h;
		}

		public int d()
		{
			return e;
		}

		public void C(int h)
		{
			e = h;
		}

		public string M()
		{
			return y;
		}

		public string H()
		{
			return n;
		}

		public string U()
		{
			return r;
		}

		public void M(string h)
		{
			r = h;
		}

		public string g()
		{
			return m;
		}

		public void K(string h)
		{
			m = h;
		}

		public string Y()
		{
			return J;
		}

		public void x(string h)
		{
			J = h;
		}

		public int W()
		{
			return j;
		}

		public void b(int h)
		{
			j = h;
		}

		public string x()
		{
			return edm;
		}

		public int p()
		{
			return c;
		}

		public void H(int h)
		{
			c = h;
		}

		public string C()
		{
			return G;
		}

		public int Q()
		{
			return edl;
		}

		public void E(int h)
		{
			edl = h;
		}

		public string V()
		{
			return X;
		}

		public string i()
		{
			return edn;
		}

		public int Z()
		{
			switch (edo)
			{
			case 1:
				return 1;
			case 2:
				return 2;
			default:
				return 2;
			}
		}

		public string oS()
		{
			return T;
		}

		public void V(string h)
		{
			T = h;
		}

		/// <summary>
		/// Every handler in L runs with references to B, edp and F, each seeing what the one before
		/// it wrote; only B is returned, or the stored B unchanged when L is null.
		/// </summary>
		public long oo()
		{
			if (L != null)
			{
				L(this, ref B, ref edp, ref F);
			}
			return B;
		}

		/// <summary>
		/// oa and of repeat the same refresh, so reading B, edp and F in turn runs the handlers
		/// three times.
		/// </summary>
		public long oa()
		{
			if (L != null)
			{
				L(this, ref B, ref edp, ref F);
			}
			return edp;
		}

		public string oL()
		{
			return q;
		}

		public void O(string h)
		{
			q = h;
		}

		public string of()
		{
			if (L != null)
			{
				L(this, ref B, ref edp, ref F);
			}
			return F;
		}

		/// <summary>
		/// Copies every data field, edo included, but leaves this object's L in place, so the copy
		/// keeps its own handlers.
		/// </summary>
		public override void ko(zs h)
		{
			if (!(h is QQO))
			{
				zE.Y();
			}
			P = (h as QQO).P;
			D = (h as QQO).D;
			v = (h as QQO).v;
			e = (h as QQO).e;
			y = (h as QQO).y;
			n = (h as QQO).n;
			r = (h as QQO).r;
			edl = (h as QQO).edl;
			m = (h as QQO).m;
			J = (h as QQO).J;
			j = (h as QQO).j;
			edm = (h as QQO).edm;
			c = (h as QQO).c;
			G = (h as QQO).G;
			X = (h as QQO).X;
			edn = (h as QQO).edn;
			edo = (h as QQO).edo;
			T = (h as QQO).T;
			B = (h as QQO).B;
			edp = (h as QQO).edp;
			q = (h as QQO).q;
			F = (h as QQO).F;
		}

		public override zs Lj()
		{
			return new QQO();
		}

		public QQO()
		{
			P = "";
			D = "";
			v = 0;
			e = 0;
			y = "";
			n = "";
			r = "";
			edl = 0;
			m = "";
			J = "";
			j = 0;
			edm = "";
			c = 0;
			G = "";
			X = "";
			edn = "";
			edo = 2;
			T = "";
			B = 0L;
			edp = 0L;
			q = "";
			F = "";
		}

		public override void Lu()
		{
			base.Lu();
		}

		/// <summary>
		/// Q and pN put cipher-table names into P and D, pp and pC put MAC names into y and n, pM
		/// and pL put compression names into X and edn, pK puts a key-exchange name into edm and pu
		/// puts a public-key name into G; those fields have getter methods only.
		/// </summary>
		public void Q(short h)
		{
			P = SBSSHConstants.__Global.SSH2CipherStrings[h];
		}

		public void pN(short h)
		{
			D = SBSSHConstants.__Global.SSH2CipherStrings[h];
		}

		public void pp(short h)
		{
			y = SBSSHConstants.__Global.SSH2MacStrings[h];
		}

		public void pC(short h)
		{
			n = SBSSHConstants.__Global.SSH2MacStrings[h];
		}

		public void pM(short h)
		{
			X = SBSSHConstants.__Global.SSH2CompStrings[h];
		}

		public void pL(short h)
		{
			edn = SBSSHConstants.__Global.SSH2CompStrings[h];
		}

		public void pK(short h)
		{
			edm = SBSSHConstants.__Global.SSH2KexStrings[h];
		}

		public void pu(short h)
		{
			G = SBSSHConstants.__Global.SSH2PublicStrings[h];
		}

		/// <summary>
		/// Each SpecialName method below only forwards to a plain accessor, for example oT reads v
		/// through f and pG writes it through p(int).
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public string od()
		{
			QQO qQO = this;
			return qQO.S();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string oe()
		{
			QQO qQO = this;
			return qQO.a();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int oT()
		{
			QQO qQO = this;
			return qQO.f();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void pG(int h)
		{
			QQO qQO = this;
			qQO.p(h);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int oM()
		{
			QQO qQO = this;
			return qQO.d();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void pI(int h)
		{
			QQO qQO = this;
			qQO.C(h);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string oH()
		{
			QQO qQO = this;
			return qQO.M();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string oN()
		{
			QQO qQO = this;
			return qQO.H();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string oU()
		{
			QQO qQO = this;
			return qQO.U();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void px(string h)
		{
			QQO qQO = this;
			qQO.M(h);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int og()
		{
			QQO qQO = this;
			return qQO.Q();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void pb(int h)
		{
			QQO qQO = this;
			qQO.E(h);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string oY()
		{
			QQO qQO = this;
			return qQO.g();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void pr(string h)
		{
			QQO qQO = this;
			qQO.K(h);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string oj()
		{
			QQO qQO = this;
			return qQO.Y();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void pw(string h)
		{
			QQO qQO = this;
			qQO.x(h);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int oW()
		{
			QQO qQO = this;
			return qQO.W();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void pH(int h)
		{
			QQO qQO = this;
			qQO.b(h);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string ox()
		{
			QQO qQO = this;
			return qQO.x();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int op()
		{
			QQO qQO = this;
			return qQO.p();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void pE(int h)
		{
			QQO qQO = this;
			qQO.H(h);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string oC()
		{
			QQO qQO = this;
			return qQO.C();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string oQ()
		{
			QQO qQO = this;
			return qQO.V();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string ok()
		{
			QQO qQO = this;
			return qQO.i();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int oV()
		{
			QQO qQO = this;
			return qQO.Z();
		}

		/// <summary>
		/// The @ prefix lets the keyword or serve as the method name; it returns T through oS.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public string @or()
		{
			QQO qQO = this;
			return qQO.oS();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void pD(string h)
		{
			QQO qQO = this;
			qQO.V(h);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public long oi()
		{
			QQO qQO = this;
			return qQO.oo();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public long oB()
		{
			QQO qQO = this;
			return qQO.oa();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string oZ()
		{
			QQO qQO = this;
			return qQO.oL();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void pF(string h)
		{
			QQO qQO = this;
			qQO.O(h);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string aS()
		{
			QQO qQO = this;
			return qQO.of();
		}

		/// <summary>
		/// Combine with a null L yields h alone, and adding the same handler twice makes it run
		/// twice per read.
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public void pV(QQn h)
		{
			L = (System.Delegate.Combine(L, h) as QQn);
		}
	}
}
