/*
 * Holds a numeric field as a float: atj is the current value and b the value given at
 * construction. ds reports a change whenever the two differ. dq parses text into atj, while dr and
 * du render it with the invariant culture. ci and cj turn the current and initial values into
 * integers through their string form, and a(int) flags the field before storing through the
 * overridable ck.
 */
namespace nsoftware.core {
	using nsoftware.core.j2cs;
	
	using System;
	
	internal class ibq42bf : ibq42do {
		/// <summary>
		/// Current value, changed by ck and dq.
		/// </summary>
		protected internal float atj;

		/// <summary>
		/// Value captured at construction; ds compares atj against it.
		/// </summary>
		protected internal float b;

		internal ibq42bf() {
		}

		internal ibq42bf(object owner, int initialValue, nsoftware.core.j2cs.ibq42d name, nsoftware.core.j2cs.ibq42d
			 tag, int option1, int option2, int option3)
			: base(owner, name, tag, option1, option2, option3) {
			atj = initialValue;
			b = initialValue;
		}

		internal virtual void ck(int value) {
			atj = value;
		}

		internal void a(int value) {
			// d(true) runs before the value is stored; ck is virtual, so subclasses decide how the
			// integer becomes a float.
			d(true);
			ck(value);
		}

		internal override void dq(nsoftware.core.j2cs.ibq42d value) {
			if (!value.c("")) {
				float parsed;
				try {
					// float.Parse uses the invariant culture, so the decimal separator is the same
					// on every machine.
					parsed = float.Parse(nsoftware.core.j2cs.ibq42d.a(value), System.Globalization.CultureInfo.InvariantCulture);
				}
				catch (System.FormatException ) {
					// The assignment below sits after the try, so a parse failure leaves atj
					// unchanged and surfaces as error 108 carrying the rejected text.
					throw new ibq42cx(108, nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a("Inter" +
						"nal Error: Failure to parse float "), value));
				}
				atj = parsed;
			}
		}

		internal override nsoftware.core.j2cs.ibq42d dr() {
			nsoftware.core.j2cs.ibq42d result = nsoftware.core.j2cs.ibq42d.a(string.Concat((object)""
				, (object)atj.ToString(System.Globalization.CultureInfo.InvariantCulture)));
			return result;
		}

		internal virtual int ci() {
			try {
				// Works only for whole values: atj 42 gives "42" and returns 42, but 2.5 gives
				// "2.5", whose parse fails and yields 0.
				return int.Parse(string.Concat((object)"", (object)atj));
			}
			catch (System.FormatException ) {
				return 0;
			}
		}

		internal virtual int cj() {
			try {
				return int.Parse(string.Concat((object)"", (object)b));
			}
			catch (System.FormatException ) {
				return 0;
			}
		}

		internal override bool ds() {
			// NaN never equals itself, so a NaN in either value always counts as changed.
			bool result = !(atj == b);
			return result;
		}

		internal override nsoftware.core.j2cs.ibq42d du() {
			// The same ac() text forms both the opening and closing tags, with atj's invariant
			// text placed between them.
			nsoftware.core.j2cs.ibq42d openTag = nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(
				nsoftware.core.j2cs.ibq42d.a("<"), ac()), nsoftware.core.j2cs.ibq42d.a(">"));
			nsoftware.core.j2cs.ibq42d withValue = nsoftware.core.j2cs.ibq42d.a(string.Concat(
				(object)nsoftware.core.j2cs.ibq42d.a(openTag), (object)atj.ToString(System.Globalization.CultureInfo.InvariantCulture), (object)"</"));
			nsoftware.core.j2cs.ibq42d result = nsoftware.core.j2cs.ibq42d.a(nsoftware.core.j2cs.ibq42d.a(withValue, ac()),
				nsoftware.core.j2cs.ibq42d.a(">"));
			return result;
		}
	}
}
