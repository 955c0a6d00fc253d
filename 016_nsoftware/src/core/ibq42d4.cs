/*
 * Treats the inherited float as a money amount with two decimals. ck stores an integer count of
 * hundredths, so 1250 becomes 12.5, and ci turns the value back into hundredths by editing its
 * text. cj scales the initial value by 100, and dr pads the rendered text toward two decimals.
 */
namespace nsoftware.core {
	using nsoftware.core.j2cs;
	
	using System;
	
	internal class ibq42d4 : ibq42bf {
		internal ibq42d4() {
		}

		internal ibq42d4(object owner, int initialValue, nsoftware.core.j2cs.ibq42d name, nsoftware.core.j2cs.ibq42d
			 tag, int option1, int option2, int option3)
			: base(owner, initialValue, name, tag, option1, option2, option3) {
		}

		internal override int ci() {
			try {
				// Worked case: 12.5 gives "12.5", then "12.500"; the digits before the dot ("12")
				// plus the next two ("50") parse to 1250. A whole value 7 becomes "7.00" and
				// returns 700.
				string text = atj.ToString(System.Globalization.CultureInfo.InvariantCulture);
				if (text.IndexOf(".") == -1) {
					text += ".";
				}
				text += "00";
				int dot = text.IndexOf(".");
				string digits = text.Substring(0, dot);
				// Only two digits after the dot are kept, so 1.239 truncates to 123 rather than
				// rounding.
				digits += text.Substring(dot + 1, 2);
				return int.Parse(digits);
			}
			catch (System.Exception ) {
				// Any failure returns 0, including exponent text such as "1E+10", which has no dot
				// and so never parses.
				return 0;
			}
		}

		internal override int cj() {
			try {
				// b 12.5 gives 1250, which parses; a product that is not whole, such as 12.5 from
				// b 0.125, fails to parse and returns 0.
				return int.Parse(string.Concat((object)"", (object)(b * 100)));
			}
			catch (System.FormatException ) {
				return 0;
			}
		}

		internal override void ck(int value) {
			// Divides by 100.0f, so 1250 stores 12.5 and 5 stores 0.05.
			atj = value / 100.0f;
		}

		internal override nsoftware.core.j2cs.ibq42d dr() {
			nsoftware.core.j2cs.ibq42d text = nsoftware.core.j2cs.ibq42d.a(string.Concat((object)""
				, (object)atj.ToString(System.Globalization.CultureInfo.InvariantCulture)));
			// Starts from the invariant text of atj and, depending on where "." is found, appends
			// ".00" or a single "0".
			if (text.f(".") == -1) {
				text = nsoftware.core.j2cs.ibq42d.a(text, nsoftware.core.j2cs.ibq42d.a(".00"));
			}
			else {
				if (text.f(".") == text.b() - 2) {
					text = nsoftware.core.j2cs.ibq42d.a(text, nsoftware.core.j2cs.ibq42d.a("0"));
				}
			}
			nsoftware.core.j2cs.ibq42d result = text;
			return result;
		}
	}
}
