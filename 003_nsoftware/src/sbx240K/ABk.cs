/*
 * Holds three strings. p is set through AdC.Hp, and A and B through AdC.HI, with the input trimmed
 * before and after that step. m clears all three, Ad copies another ABk or resets on a null
 * source, and the SpecialName methods delegate to the plain accessors. ABn keeps these as its
 * items.
 */
using SBStrUtils;
using System.Runtime.CompilerServices;

namespace sbx240k
{

	public class ABk : fh
	{

		protected internal string p;

		protected internal string A;

		protected internal string B;

		protected internal void m() {
			this.p = fo.P();
			this.A = fo.P();
			this.B = fo.P();
		}

		public override void Ad(fh source) {
			if (source == null) {
				this.m();
				return;
			}
			if (!(source is ABk)) fo.x();
			p = (source as ABk).p;
			A = (source as ABk).A;
			B = (source as ABk).B;
		}

		public override fh BU() => new ABk();
		public ABk() {
			m();
		}

		/// <summary>
		/// Trims, passes through AdC.Hp and trims again, but, unlike Bf, applies no fo.H check.
		/// </summary>
		public ABk(string address) {
			this.m();
			this.p = SBStrUtils.__Global.StringTrim(AdC.Hp(SBStrUtils.__Global.StringTrim(address)));
		}

		public ABk(string id, string address) {
			this.m();
			this.A = SBStrUtils.__Global.StringTrim(AdC.HI(SBStrUtils.__Global.StringTrim(id)));
			this.p = SBStrUtils.__Global.StringTrim(AdC.Hp(SBStrUtils.__Global.StringTrim(address)));
		}

		public override void BV() {
			this.m();
			base.BV();
		}

		/// <summary>
		/// True only when fo.H holds for both p and A.
		/// </summary>
		public bool s() => fo.H(this.p) && fo.H(this.A);
		public string e() => this.p;
		public string i() => this.A;
		public string T() => this.B;

		/// <summary>
		/// fo.m gets code 1048577 when fo.H holds for the processed address, and p is assigned
		/// afterwards.
		/// </summary>
		public void Bf(string value) {
			string address = SBStrUtils.__Global.StringTrim(AdC.Hp(SBStrUtils.__Global.StringTrim(value)));
			if (fo.H(address)) fo.m(1048577, "A mail address is required");
			p = address;
		}

		public void Bz(string value) => A = SBStrUtils.__Global.StringTrim(AdC.HI(SBStrUtils.__Global.StringTrim(value)));
		public void Qp(string value) => B = SBStrUtils.__Global.StringTrim(AdC.HI(SBStrUtils.__Global.StringTrim(value)));

		[SpecialName] public string W() {
			return this.e();
		}

		[SpecialName] public void QA(string value) {
			this.Bf(value);
		}

		[SpecialName] public string y() {
			return this.i();
		}

		[SpecialName] public void QB(string value) {
			this.Bz(value);
		}

		[SpecialName] public string c() {
			return this.T();
		}

		[SpecialName] public void QQ(string value) {
			this.Qp(value);
		}

	}

}
