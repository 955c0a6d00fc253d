/*
 * Holds one SSH connection's details as plain fields that start as empty strings or zeros, with
 * ehj starting at 2. The y, H, Q, UV, UU, UW, Ul and UE setters fill name fields by looking up an
 * index in the SBSSHConstants tables. Three values (ehk, R, i) can be refreshed on demand: their
 * getters first call the q handler, which may rewrite them through ref parameters. A second layer
 * of accessors (JD onward) just forwards to the first layer. CM copies every data field from
 * another dyR, and sp supplies a fresh empty instance.
 */
namespace sbx220v {
	
	
	/// <summary>
	/// Represents SSHInfo element and XML representation of one. Inherits from <see cref="ZH"/>.
	/// </summary>
	[RZ("SSHInfo", 2352, "")]
	public class dyR : ZH {
		/// <summary>
		/// Handler invoked before ehk, R or i is read. It gets the three fields by ref, so whatever
		/// it assigns is kept. When it is null, the getters return whatever the fields already
		/// hold.
		/// </summary>
		public dyW q;
		public string E;
		public string ehf;
		public int u;
		public int e;
		public string l;
		public string k;
		public string N;
		public int L;
		public string h;
		public string ehg;
		public int ehh;
		public string j;
		public int r;
		public string ehi;
		public string m;
		public string b;
		public short ehj;
		public string o;
		/// <summary>
		/// ehk, R and i are the only fields the q handler can update.
		/// </summary>
		public long ehk;
		public long R;
		public string g;
		public string i;
		
		public string rw() {
			return this.E;
		}

		
		public string rM() {
			return this.ehf;
		}

		
		public int rG() {
			return this.u;
		}

		
		public void V(int value) {
			this.u = value;
		}

		
		public int ri() {
			return this.e;
		}

		
		public void U(int value) {
			this.e = value;
		}

		
		public string rn() {
			return this.l;
		}

		
		public string rp() {
			return this.k;
		}

		
		public string rl() {
			return this.N;
		}

		
		public void W(string value) {
			this.N = value;
		}

		
		public string rv() {
			return this.h;
		}

		
		public void T(string value) {
			this.h = value;
		}

		
		public string rz() {
			return this.ehg;
		}

		
		public void S(string value) {
			this.ehg = value;
		}

		
		public int Jq() {
			return this.ehh;
		}

		
		public void I(int value) {
			this.ehh = value;
		}

		
		public string JC() {
			return this.j;
		}

		
		public int Js() {
			return this.r;
		}

		
		public void B(int value) {
			this.r = value;
		}

		
		public string Jr() {
			return this.ehi;
		}

		
		public int JJ() {
			return this.L;
		}

		
		public void F(int value) {
			this.L = value;
		}

		
		public string Jo() {
			return this.m;
		}

		
		public string Ju() {
			return this.b;
		}

		
		public int JY() {
			// Only the value 1 maps to 1. Every other value maps to 2, so 0 or 7 both give 2, as
			// does the constructor's default of 2.
			switch (ehj) {
				case 1:
					return 1;
				case 2:
				default: 
					return 2;
			}
		}

		
		public string JE() {
			return this.o;
		}

		
		public void c(string value) {
			this.o = value;
		}

		
		public long Jt() {
			// The handler runs on every read, and each read may change all three ref fields, not
			// just the one returned. Reading Jt, Jf and Ja in turn calls the handler three times.
			if (q != null) {
				q(this, ref ehk, ref R, ref this.i);
			}
			return ehk;
		}

		
		public long Jf() {
			if (q != null) {
				q(this, ref ehk, ref R, ref this.i);
			}
			// This returns R as it stands after the handler has run. Without a handler it is the
			// last stored value, 0 for a new instance.
			return R;
		}
		
		public string Jb() {
			return this.g;
		}

		
		public void P(string value) {
			this.g = value;
		}

		
		public string Ja() {
			if (q != null) {
				q(this, ref ehk, ref R, ref this.i);
			}
			// This read also refreshes ehk and R as a side effect, when a handler is present.
			return this.i;
		}

		
		public override void CM(ZH other) {
			// ZS.O() is called when other is not a dyR, and the casts below assume it is one.
			if (!((object) other is dyR)) ZS.O();
			this.E = ((dyR) other).E;
			this.ehf = ((dyR) other).ehf;
			this.u = ((dyR) other).u;
			this.e = ((dyR) other).e;
			this.l = ((dyR) other).l;
			this.k = ((dyR) other).k;
			this.N = ((dyR) other).N;
			this.L = ((dyR) other).L;
			this.h = ((dyR) other).h;
			this.ehg = ((dyR) other).ehg;
			this.ehh = ((dyR) other).ehh;
			this.j = ((dyR) other).j;
			this.r = ((dyR) other).r;
			this.ehi = ((dyR) other).ehi;
			this.m = ((dyR) other).m;
			this.b = ((dyR) other).b;
			this.ehj = ((dyR) other).ehj;
			this.o = ((dyR) other).o;
			// ehk, R and i are copied as stored values without invoking either object's handler,
			// so copies may carry stale values. q itself is not copied; the target keeps its own
			// handlers.
			this.ehk = ((dyR) other).ehk;
			this.R = ((dyR) other).R;
			this.g = ((dyR) other).g;
			this.i = ((dyR) other).i;
		}

		
		public override ZH sp() {
			return new dyR();
		}

		
		/// <summary>
		/// Strings start as "" rather than null. Getters on a fresh instance therefore return empty
		/// strings, and the numeric getters return 0, except JY, which returns 2.
		/// </summary>
		public dyR() {
			this.E = "";
			this.ehf = "";
			this.u = 0;
			this.e = 0;
			this.l = "";
			this.k = "";
			this.N = "";
			this.L = 0;
			this.h = "";
			this.ehg = "";
			this.ehh = 0;
			this.j = "";
			this.r = 0;
			this.ehi = "";
			this.m = "";
			this.b = "";
			this.ehj = 2;
			this.o = "";
			this.ehk = 0;
			this.R = 0;
			this.g = "";
			this.i = "";
		}

		public override void sG() {
			base.sG();
		}

		/// <summary>
		/// Assigns a cipher name from <see cref="SBSSHConstants.__Global.SSH2CipherStrings"/>. 
		/// </summary>
		public void y(short index) {
			// The short index widens to int and must lie between 0 and the table's length minus
			// one. A negative short stays negative after the cast.
			this.E = SBSSHConstants.__Global.SSH2CipherStrings[(int) (index)];
		}

		/// <summary>
		/// Assigns a cipher name from <see cref="SBSSHConstants.__Global.SSH2CipherStrings"/>. 
		/// </summary>
		public void H(short index) {
			this.ehf = SBSSHConstants.__Global.SSH2CipherStrings[(int) (index)];
		}

		/// <summary>
		/// Assigns a MAC name from <see cref="SBSSHConstants.__Global.SSH2MacStrings"/>. 
		/// </summary>
		public void Q(short index) {
			this.l = SBSSHConstants.__Global.SSH2MacStrings[(int) (index)];
		}

		/// <summary>
		/// Assigns a MAC name from <see cref="SBSSHConstants.__Global.SSH2MacStrings"/>. 
		/// </summary>
		public void UV(short index) {
			this.k = SBSSHConstants.__Global.SSH2MacStrings[(int) (index)];
		}

		/// <summary>
		/// Assigns a compression name from <see cref="SBSSHConstants.__Global.SSH2CompStrings"/>. 
		/// </summary>
		public void UU(short index) {
			this.m = SBSSHConstants.__Global.SSH2CompStrings[(int) (index)];
		}

		/// <summary>
		/// Assigns a compression name from <see cref="SBSSHConstants.__Global.SSH2CompStrings"/>. 
		/// </summary>
		public void UW(short index) {
			this.b = SBSSHConstants.__Global.SSH2CompStrings[(int) (index)];
		}

		/// <summary>
		/// Assigns a key exchange name from <see cref="SBSSHConstants.__Global.SSH2KexStrings"/>. 
		/// </summary>
		public void Ul(short index) {
			// This is the only setter that writes j, read through JC and Jv.
			this.j = SBSSHConstants.__Global.SSH2KexStrings[(int) (index)];
		}

		/// <summary>
		/// Assigns a public key algorithm name from <see cref="SBSSHConstants.__Global.SSH2PublicStrings"/>. 
		/// </summary>
		public void UE(short index) {
			// This is the only setter that writes ehi, read through Jr and oq.
			this.ehi = SBSSHConstants.__Global.SSH2PublicStrings[(int) (index)];
		}

		public string JD() {
			// The local alias changes nothing; the call goes straight to the first-layer getter on
			// this instance.
			dyR self = this;
			return self.rw();
		}

		public string Jk() {
			dyR self = this;
			return self.rM();
		}

		public int Jh() {
			dyR self = this;
			return self.rG();
		}

		public void Uk(int value) {
			dyR self = this;
			self.V(value);
		}

		public int Jx() {
			dyR self = this;
			return self.ri();
		}

		public void Un(int value) {
			dyR self = this;
			self.U(value);
		}

		public string Jw() {
			dyR self = this;
			return self.rn();
		}

		public string JM() {
			dyR self = this;
			return self.rp();
		}

		public string JG() {
			dyR self = this;
			return self.rl();
		}

		public void Ur(string value) {
			dyR self = this;
			self.W(value);
		}

		public int Ji() {
			dyR self = this;
			return self.JJ();
		}

		public void UT(int value) {
			dyR self = this;
			self.F(value);
		}

		public string Jn() {
			dyR self = this;
			return self.rv();
		}

		public void UM(string value) {
			dyR self = this;
			self.T(value);
		}

		public string Jp() {
			dyR self = this;
			return self.rz();
		}

		public void US(string value) {
			dyR self = this;
			self.S(value);
		}

		public int Jl() {
			dyR self = this;
			return self.Jq();
		}

		public void UI(int value) {
			dyR self = this;
			self.I(value);
		}

		public string Jv() {
			dyR self = this;
			return self.JC();
		}

		public int Jz() {
			dyR self = this;
			return self.Js();
		}

		public void UB(int value) {
			dyR self = this;
			self.B(value);
		}

		public string oq() {
			dyR self = this;
			return self.Jr();
		}

		public string oC() {
			dyR self = this;
			return self.Jo();
		}

		public string os() {
			dyR self = this;
			return self.Ju();
		}

		/// <summary>
		/// The @ prefix lets the keyword or serve as a method name; the method returns JY's 1-or-2
		/// result.
		/// </summary>
		public int @or() {
			dyR self = this;
			return self.JY();
		}

		public string oJ() {
			dyR self = this;
			return self.JE();
		}

		public void Ux(string value) {
			dyR self = this;
			self.c(value);
		}

		/// <summary>
		/// Reading through this forwarder still invokes the q handler via Jt.
		/// </summary>
		public long oo() {
			dyR self = this;
			return self.Jt();
		}

		public long ou() {
			dyR self = this;
			return self.Jf();
		}

		public string oY() {
			dyR self = this;
			return self.Jb();
		}

		public void Ua(string value) {
			dyR self = this;
			self.P(value);
		}

		public string oE() {
			dyR self = this;
			return self.Ja();
		}

		/// <summary>
		/// Delegate.Combine appends the handler to any existing ones, and with q null it returns
		/// the handler alone. Combined handlers run in the order they were added. Because the
		/// parameters are ref, each handler sees the values the previous one left.
		/// </summary>
		public void UF(dyW handler) => q = System.Delegate.Combine(q, handler) as dyW;
	}
}
