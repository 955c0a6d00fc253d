/*
 * Holds one item's fields: several strings, three dates, a byte array, a flag and a length.
 * Getters and setters pass the dates to and from text through fo.T and fo.R. u resets every field
 * and is called by the constructors, by Ad for a null source and by BV. Ad copies another ABG
 * field by field, ABt creates and keeps these as items, and the SpecialName methods delegate to
 * the plain accessors.
 */
using SBDateUtils;
using SBStrUtils;
using System.Runtime.CompilerServices;

namespace sbx240k
{

	public class ABG : fh
	{

		protected internal string p;

		protected internal string A;

		protected internal System.DateTime C;

		protected internal byte[] eua;

		protected internal string B;

		protected internal string Q;

		protected internal string X;

		protected internal bool eub;

		protected internal System.DateTime euc;

		protected internal System.DateTime M;

		/// <summary>
		/// Length of eua: -1 after u, otherwise whatever AI or v sets.
		/// </summary>
		protected internal long r;

		protected internal void u() {
			this.p = fo.P();
			this.A = fo.P();
			this.C = fo.K();
			this.eua = fo.b();
			this.B = fo.P();
			this.Q = fo.P();
			this.X = fo.P();
			this.eub = false;
			this.euc = fo.K();
			this.M = fo.K();
			this.r = -1L;
		}

		/// <summary>
		/// Q comes from the charset through fo.Hf. data is stored as given, not through fo.HP as L
		/// does, and r becomes its length, or 0 for null.
		/// </summary>
		protected internal void AI(string charset, byte[] data) {
			this.Q = fo.Hf(charset);
			this.eua = data;
		    byte[] buffer = eua;
			int length;
		    if (buffer != null)
		        length = buffer.Length;
		    else {
		        length = 0;
		    }
		    this.r = length;
		}

		/// <summary>
		/// A null source resets this object; a source that is not ABG goes to fo.x. Dates pass
		/// through DateTimeClone and the byte array through fo.HP.
		/// </summary>
		public override void Ad(fh source) {
			if (source == null) {
				this.u();
				return;
			}
			if (!(source is ABG)) fo.x();
			p = (source as ABG).p;
			A = (source as ABG).A;
			C = SBDateUtils.__Global.DateTimeClone((source as ABG).C);
			eua = fo.HP((source as ABG).eua);
			B = (source as ABG).B;
			Q = (source as ABG).Q;
			X = (source as ABG).X;
			eub = (source as ABG).eub;
			euc = SBDateUtils.__Global.DateTimeClone((source as ABG).euc);
			M = SBDateUtils.__Global.DateTimeClone((source as ABG).M);
			r = (source as ABG).r;
		}

		public override fh BU() => new ABG();
		public ABG() {
			this.u();
		}

		public ABG(bool flag) {
			this.u();
			eub = flag;
		}

		/// <summary>
		/// id goes through K, so it is split exactly like a value set there.
		/// </summary>
		public ABG(string id) {
			this.u();
			this.K(id);
		}
		public override void BV() {
			this.u();
			base.BV();
		}

		public bool y() => this.eub;
		public string v() => this.p;
		public string R() => this.A;
		/// <summary>
		/// T, i and O return the dates as text via fo.T, while Z, uy and uw return the raw DateTime
		/// values.
		/// </summary>
		public string T() => fo.T(this.C);
		public byte[] q() => this.eua;
		public string D() => this.B;
		public string K() => this.Q;
		public string s() => this.X;
		public string i() => fo.T(this.euc);
		public string O() => fo.T(this.M);
		public long e() => this.r;

		public void b(string value) => this.p = value;

		/// <summary>
		/// A value with exactly two '/'-separated parts sets A to the first and p to the second, so
		/// 'text/plain' gives A 'text' and p 'plain'. Any other count, as with 'a/b/c' or no slash,
		/// stores the whole value in A and leaves p as it was.
		/// </summary>
		public void K(string value) {
		    string[] parts = SBStrUtils.__Global.StringSplit(value, '/');
			int count;
			if (parts != null) count = parts.Length; else {
				count = 0;
			}
			if (count == 2) {
				A = parts[0];
				p = parts[1];
			}
			else A = value;
		}

		public void a(string value) => C = fo.R(value);
		public void L(byte[] value) => this.eua = fo.HP(value);
		public void F(string value) => B = value;
		public void e(string value) => Q = value;
		public void y(string value) => X = value;
		public void q(string value) => this.euc = fo.R(value);
		public void m(string value) => this.M = fo.R(value);
		public void v(long value) => this.r = value;

		[SpecialName] public string c() {
			return this.v();
		}

		[SpecialName] public void R(string value) {
			this.b(value);
		}

		[SpecialName] public string H() {
			return this.R();
		}

		[SpecialName] public void D(string value) {
			this.K(value);
		}

		[SpecialName] public void Z(string value) {
			this.a(value);
		}

		[SpecialName] public System.DateTime Z() => this.C;
		[SpecialName] public void oG(System.DateTime value) => this.C = value;

		[SpecialName] public byte[] un() {
			return this.q();
		}

		[SpecialName] public void oo(byte[] value) {
			this.L(value);
		}

		[SpecialName] public string uu() {
			return this.D();
		}

		[SpecialName] public void oj(string value) {
			this.F(value);
		}

		[SpecialName] public string uj() {
			return this.K();
		}

		[SpecialName] public void ob(string value) {
			this.e(value);
		}

		[SpecialName] public string uf() {
			return this.s();
		}

		[SpecialName] public void oK(string value) {
			this.y(value);
		}

		[SpecialName] public void oa(string value) {
			this.q(value);
		}

		[SpecialName] public System.DateTime uy() => this.euc;
		[SpecialName] public void oS(System.DateTime value) => this.euc = value;

		[SpecialName] public void oI(string value) {
			this.m(value);
		}

		[SpecialName] public System.DateTime uw() => this.M;

		[SpecialName] public long uv() {
			return this.e();
		}

		[SpecialName] public void oh(long value) {
			this.v(value);
		}

	}

}
