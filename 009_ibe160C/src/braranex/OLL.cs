/*
 * Describes one simple element: a type code, a minimum and maximum length, and an ordered list of
 * allowed values with optional per-value descriptions. Values arrive one at a time (h, j), as a
 * whole list (P), or split out of a packed text (n). F(string) checks a candidate against them.
 * lm() gathers every setting into named entries for OkC under the "sde" tag.
 */
namespace braranex
{
	sealed internal class OLL : OOz
	{
		private int dataType;
		private System.Collections.Hashtable descriptions;
		private int minLength;
		private int maxLength;
		private braranex.dR values = new braranex.dR();
		public OLL()
		{
			this.dataType = 0;
			this.minLength = 0;
			// maxLength starts at -1 while minLength starts at 0.
			this.maxLength = -1;
		}
		/// <summary>
		/// iE tests this value on the other element before casting it to OLL.
		/// </summary>
		public override int lq() {
			return 1;
		}
		public int P() {
			return this.maxLength;
		}
		public void v( int length) {
			this.maxLength = length;
		}
		public int L() {
			return this.minLength;
		}
		public void X( int length) {
			this.minLength = length;
		}
		public int Y() {
			return this.dataType;
		}
		public void e( int type) {
			this.dataType = type;
		}
		/// <summary>
		/// values.e() runs before the copy, so the given list's entries are added in their original
		/// order.
		/// </summary>
		public void P( braranex.dR list) {
			this.values.e();
			for (int i = 0; i < list.j(); i++) {
				this.values.d(list.c(i));
			}
		}
		public void h( string value) {
			this.values.d(value);
		}
		/// <summary>
		/// The description table is created on first use here. The value is added even when the
		/// description is null or empty; only non-empty descriptions are recorded under the value.
		/// </summary>
		public void j( string value,  string description) {
			if (this.descriptions == null) {
				this.descriptions = new System.Collections.Hashtable();
			}
			this.values.d(value);
			if (description != null && description.Length > 0) {
				At.Y(this.descriptions, value, description);
			}
		}
		/// <summary>
		/// With no description table, or when At.R reports nothing above 0, the lookup is skipped
		/// and "" is returned; otherwise the stored object is cast to string.
		/// </summary>
		public string S( string value) {
			if (this.descriptions != null && At.R(this.descriptions) > 0) {
				return (string) At.p(this.descriptions, value);
			}
			return "";
		}
		/// <summary>
		/// output.w() runs first. Then P(value) and Q(separator) are called for each value, so a
		/// separator also follows the last value.
		/// </summary>
		public void o( char separator,  braranex.dk output) {
			output.w();
			for (int i = 0; i < this.values.j(); i++) {
				output.P(this.values.c(i));
				output.Q(separator);
			}
		}
		public bool F() {
			return this.values.j() > 0;
		}
		/// <summary>
		/// A value is accepted when n() holds and OUy.d accepts it, or when the list is empty.
		/// Otherwise it needs an entry that OUy.h accepts with it.
		/// </summary>
		public bool F( string value) {
			if (this.n() && braranex.OUy.d(value)) {
				return true;
			}
			if (!this.F()) {
				return true;
			}
			for (int i = 0; i < this.values.j(); i++) {
				if (braranex.OUy.h(value, this.values.c(i))) {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Texts that OUy.d accepts add nothing. Otherwise the text goes into a buffer through
		/// v(text, length) and is split on '\0', and each part is added through h.
		/// </summary>
		public void n( string text,  int length) {
			if (braranex.OUy.d(text)) {
				return;
			}
			braranex.dk buffer = new braranex.dk();
			buffer.v(text, length);
			braranex.dR parts = new braranex.dR();
			braranex.OUy.I(buffer.h(), '\0', parts);
			for (int i = 0; i < parts.j(); i++) {
				this.h(parts.c(i));
			}
		}
		/// <summary>
		/// Equality needs the same lq() value and base.iE first. After that it compares type, both
		/// lengths and the number of values, but not the values themselves.
		/// </summary>
		public override bool iE( braranex.OOz other) {
			if (other.lq() != 1) {
				return false;
			}
			if (!base.iE(other)) {
				return false;
			}
			braranex.OLL element = (braranex.OLL) other;
			return this.dataType == element.dataType && this.minLength == element.minLength && this.maxLength == element.maxLength && this.values.j() == element.values.j();
		}
		public override braranex.Mg lm() {
			braranex.fL f = new braranex.fL();
			f.Add(braranex.OkC.h("name", this.g()));
			f.Add(braranex.OkC.Y("type", this.Y()));
			f.Add(braranex.OkC.Y("minLen", this.L()));
			f.Add(braranex.OkC.Y("maxLen", this.P()));
			f.Add(braranex.OkC.Y("minOccurs", this.X()));
			f.Add(braranex.OkC.Y("maxOccurs", this.M()));
			braranex.dk l = new braranex.dk();
			// The enum text uses the same '\0' separator that n(text, length) splits on.
			this.o('\0', l);
			f.Add(braranex.OkC.h("enum", l.h()));
			return braranex.OkC.o("sde", f, "");
		}
	} // End class
} // End namespace
