/*
 * Holds a record of ten fields registered under the "ExternalCrypto" name, a list type whose
 * element factory creates that record, and a URL splitter that turns a query string into
 * name/value lookups. The record keeps two fields, x and N, as integers but reads and writes them
 * as strings through TTy conversions. The URL class fills its fields from one ParseURL call and
 * keeps query names and values in two parallel lists. A lookup searches the names and reads the
 * value at the same index.
 */
using System;
using System.Collections;

namespace sbx240M
{
	// TwZ
	[Jr("ExternalCrypto", 286, "")]
	public partial class TwZ : Ja
	{
		public string v;
		public string i;
		public int x;
		public int N;
		public int eyd;
		public string eye;
		public string W;
		public bool g;
		public int eyf;
		public string o;
		
		/// <summary>
		/// Produces a fresh record already reset by the constructor, so the framework can create
		/// empty instances to copy into.
		/// </summary>
		override public Ja xm() { return new TwZ(); }	
		
		override public void ig(Ja a) 
		{ 
			// Copying from any other record type goes to Jx.C() instead; every field is copied
			// from the source record.
			if (!(a is TwZ))
				Jx.C(); 
			this.v = (a as TwZ).v;
			this.i = (a as TwZ).i;
			this.x = (a as TwZ).x;
			this.eyd = (a as TwZ).eyd;
			this.N = (a as TwZ).N;
			this.eye = (a as TwZ).eye;
			this.W = (a as TwZ).W;
			this.g = (a as TwZ).g;
			this.eyf = (a as TwZ).eyf;
			this.o = (a as TwZ).o;
		}

		/// <summary>
		/// Sets every field to its default; the constructor calls this, so a new record starts with
		/// x at 28932 and N at 32767.
		/// </summary>
		public void B()
		{ 
			this.v = "";
			this.i = "";
			this.x = 28932;
			this.N = 32767;
			this.eyd = 0;
			this.eye = "";
			this.W = "";
			this.g = false;
			this.eyf = 0;
			this.o = "";
		}

		public string J()
		{ 
			return this.v;
		}
		
		public string d()
		{ 
			return this.i;
		}
		
		public void G(string a)
		{ 
			this.v = a;
		}
		
		public void k(string a)
		{ 
			this.i = a;
		}
		
		public string S()
		{ 
			return TTy.Bm(this.x);
		}
		
		/// <summary>
		/// When Jx.xY(a) holds, x falls back to the same default that B() sets; any other input
		/// goes through TTy.BQ. The N setter below has no such fallback.
		/// </summary>
		public void J(string a)
		{ 
			if (Jx.xY(a))
				this.x = 28932;
			else
				this.x = TTy.BQ(a);
		}
		
		public int P()
		{ 
			return this.eyd;
		}
		
		public void q(int a)
		{ 
			this.eyd = a;
		}
		
		public string V()
		{ 
			return this.eye;
		}
		
		public void n(string a)
		{ 
			this.eye = a;
		}
		
		public string T()
		{ 
			return this.W;
		}
		
		public void C(string a)
		{ 
			this.W = a;
		}
		
		public string E()
		{ 
			return TTy.Bw(this.N);
		}
		
		public void V(string a)
		{ 
			this.N = TTy.Bj(a);
		}
		
		public bool u()
		{ 
			return this.g;
		}
		
		public void S(bool a)
		{ 
			this.g = a;
		}
		
		public int I()
		{ 
			return this.eyf;
		}
		
		public void R(int a)
		{ 
			this.eyf = a;
		}
		
		public string l()
		{ 
			return this.o;
		}
		
		public void y(string a)
		{ 
			this.o = a;
		}
		
		public TwZ()
		{ 
			TwZ _this = this;
			_this.B();
		}

		override public void xg() 
		{ 
			base.xg();
		}

		/// <summary>
		/// These SpecialName members only forward to the accessors above, for example w() returns
		/// J().
		/// </summary>
		[System.Runtime.CompilerServices.SpecialName]
		public string w()
		{ 
			TwZ _this = this;
			return _this.J();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public string y()
		{ 
			TwZ _this = this;
			return _this.d();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public int q()
		{ 
			TwZ _this = this;
			return _this.P();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public string Nx()
		{ 
			TwZ _this = this;
			return _this.V();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void Z(string a)
		{ 
			TwZ _this = this;
			_this.n(a);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool NN()
		{ 
			TwZ _this = this;
			return _this.u();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public int NB()
		{ 
			TwZ _this = this;
			return _this.I();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void GA(int a)
		{ 
			TwZ _this = this;
			_this.R(a);
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public string NJ()
		{ 
			TwZ _this = this;
			return _this.l();
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void GG(string a)
		{ 
			TwZ _this = this;
			_this.y(a);
		}
	}

	// TTw
	[Jc("ExternalCryptoList", "ExternalCrypto")]
	public partial class TTw : Je, IList
	{
		override public Je xb() { return new TTw(); }	
		/// <summary>
		/// Each element this list creates is a TwZ, which ties the list to the record type.
		/// </summary>
		override public Ja xQ() { return new TwZ(); }
		
		public TTw()
		{ 
		}

		override public void xg() 
		{ 
			base.xg();
		}

		override public void ib(Je a) 
		{ 
			if (!(a is TTw))
				Jx.C(); 
			// The element copy itself is left to the base list.
			base.ib(a);
		}
	}

	// TTT
	public partial class TTT : Jo
	{
		protected string v;
		protected string i;
		protected string x;
		protected string W;
		protected int eyg;
		protected string o;
		protected string s;
		protected string r;
		/// <summary>
		/// S holds query parameter names and c holds their values; entry n of one belongs with
		/// entry n of the other.
		/// </summary>
		protected SBStringList.TElStringList S;
		protected SBStringList.TElStringList c;
		
		/// <summary>
		/// The lists are cleared, not recreated, so they must already exist; the constructor builds
		/// them before calling this.
		/// </summary>
		protected void G()
		{ 
			this.v = "";
			this.i = "";
			this.x = "";
			this.W = "";
			this.eyg = 0;
			this.o = "";
			this.s = "";
			this.r = "";
			this.S.Clear();
			this.c.Clear();
		}
		
		public TTT()
		{ 
			TTT _this = this;
			_this.S = new SBStringList.TElStringList();
			_this.c = new SBStringList.TElStringList();
			_this.G();
		}

		override public void xg() 
		{ 
			// Each list goes through Jx.xg by reference, and whatever comes back is stored in the
			// field again.
			object list = S;
			Jx.xg(ref list);
			S = (SBStringList.TElStringList)list;
			list = this.c;
			Jx.xg(ref list);
			this.c = (SBStringList.TElStringList)list;
			base.xg();
		}
		
		public void u(string a)
		{ 
			TTT _this = this;
			ushort port = 0;
			// Resetting first keeps a second parse from adding to the parameters of the first.
			_this.G();
			SBStrUtils.__Global.ParseURL(a, true, ref this.v, ref this.i, ref this.x, ref this.W, ref port, ref this.o, ref this.r, ref this.s);
			this.eyg = port;
			string query = this.s;
			// A leading "?" is dropped so the first name does not start with it.
			if (SBStrUtils.__Global.StringStartsWith(query, "?"))
				query = SBStrUtils.__Global.StringSubstring(query, 1);
			string[] parts = SBStrUtils.__Global.StringSplit(query, '&', true);
			int count;
			if (parts != null) count = parts.Length; else count = 0;
			// The bound is raised from count-1 to count so the do-while visits indexes 0 through
			// count-1. With no parts (count 0) the loop is skipped.
			int last = count-1;
			int index = 0;
			if (index <= last) {
				last++;
			do
			{
				string name, value;
				// For "a=1&b", "a=1" gives name "a" and value "1". If "b" does not split, the
				// whole part becomes the name with an empty value.
				if (!(SBStrUtils.__Global.StringSplitPV(parts[index], out name, out value, '=')))
				{
					name = parts[index];
					value = "";
				}
				S.Add(name);
				this.c.Add(value);
				index++;
			} while (index != last);
			}
		}
		
		/// <summary>
		/// Returns the value paired with the index S.IndexOf finds for a. If the name is absent,
		/// the caller's default b is returned.
		/// </summary>
		public string G(string a, string b)
		{ 
			int i = S.IndexOf(a);
			if (!(i < 0))
				return this.c[i];
			else
				return b;
		}
	}
}
