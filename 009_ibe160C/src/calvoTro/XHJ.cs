/*
 * Stateless static helpers used across the parser: null/empty tests, a two-way mapping between
 * small integer codes and short type labels, canonical hash algorithm names, splitting at a
 * separator char, zero-padding numbers, identifier-safe names and counter-based unique names, and
 * factories for VC errors with fixed codes. The writer methods work on the fg object the caller
 * passes in. The unique-name helper keeps its counts in the Hashtable it is given.
 */
namespace calvoTro {
using System;
using System.Collections;

internal sealed class XHJ {
	public static bool G(string str) {
		return ((str == null) || (str.Length == 0));
	}
	public static bool S(string str, string str2) {
		if (str == null) {
			return (str2 == null);
		}
		return str.Equals(str2);
	}
	/// <summary>
	/// As in S, a null str matches only a null str2; any other comparison is left to Vm.XR.
	/// </summary>
	public static bool O(string str, string str2) {
		if (str == null) {
			return (str2 == null);
		}
		return Vm.XR(str, str2);
	}
	/// <summary>
	/// Convert.ToInt32 gives 0 for null and throws FormatException or OverflowException for text
	/// that is not a 32-bit integer.
	/// </summary>
	public static int l(string str) {
		return Convert.ToInt32(str);
	}
	/// <summary>
	/// The reverse of j for codes 1 to 8, for example AN gives 3 and B gives 8, with 0 when no
	/// check succeeds; j's 9 has no entry here. Checks run in the order written and the first
	/// success wins.
	/// </summary>
	public static int x(string str) {
		fg str2 = new fg();
		str2.N(str);
		str2.V();
		if (str2.F("DT")) {
			return 5;
		}
		if (str2.F("TM")) {
			return 6;
		}
		if (str2.F("R")) {
			return 7;
		}
		if (str2.F("ID")) {
			return 1;
		}
		if (str2.F("AN")) {
			return 3;
		}
		if (str2.F("A")) {
			return 2;
		}
		if (str2.F("B")) {
			return 8;
		}
		if (str2.O("N")) {
			return 4;
		}
		return 0;
	}
	public static string j(int i) {
		switch (i) {
			case 2:
				return "A";

			case 3:
				return "AN";

			case 0:
				return "None";

			case 1:
				return "ID";

			case 4:
				return "N";

			case 7:
				return "R";

			case 5:
				return "DT";

			case 6:
				return "TM";

			case 8:
				return "B";

			case 9:
				return "Composite";
		}
		return "";
	}
	/// <summary>
	/// Lower-cases the name and maps each accepted spelling, including the dotted form listed
	/// beside it, to one canonical name, so SHA256 becomes sha-256. Null and empty give an empty
	/// string; anything else throws VC 1099.
	/// </summary>
	public static string e(string str) {
		if (str == null) {
			str = "";
		}
		str = str.ToLower();
		if (str.Equals("")) {
			return "";
		}
		if (str.Equals("sha1") || str.Equals("sha-1") || str.Equals("1.3.14.3.2.26")) {
			return "sha1";
		}
		if (str.Equals("md5") || str.Equals("1.2.840.113549.2.5")) {
			return "md5";
		}
		if (str.Equals("sha-256") || str.Equals("sha256") || str.Equals("2.16.840.1.101.3.4.2.1")) {
			return "sha-256";
		}
		if (str.Equals("sha-384") || str.Equals("sha384") || str.Equals("2.16.840.1.101.3.4.2.2")) {
			return "sha-384";
		}
		if (str.Equals("sha-512") || str.Equals("sha512") || str.Equals("2.16.840.1.101.3.4.2.3")) {
			return "sha-512";
		}
		if (str.Equals("sha-224") || str.Equals("sha224") || str.Equals("2.16.840.1.101.3.4.2.4")) {
			return "sha-224";
		}
		throw new VC(1099, "Unsupported hash algorithm.");
	}
	/// <summary>
	/// Each piece ending at a separator goes to lc.b, so "a,,b" on ',' gives "a" and "", and then
	/// "b" goes through lc.i with its length. A trailing c adds no final empty piece. lc.V runs
	/// even for an empty str, and str must not be null.
	/// </summary>
	public static void F(string str, char c, fO lc) {
		lc.V();
		if (str.Length <= 0) {
			return;
		}
		int i = 0, j = 0;
		char ch;
		while (j < str.Length) {
			ch = str[j];
			if ((ch == c)) {
				lc.b(Vm.a(str, i, j));
				i = j + 1;
			}
			j += 1;
		}
		if (i < str.Length) {
			lc.i(Vm.XY(str, i), str.Length - i);
		}
	}
	/// <summary>
	/// Writes '0' before i when i is below 10, so 7 gives str followed by 07.
	/// </summary>
	public static void l(string str, int i, fg lc) {
		lc.b(str);
		if (i < 10) {
			lc.T('0');
		}
		lc.M(i);
	}
	public static bool I(char c) {
		return (c >= '0' && c <= '9');
	}
	public static bool F(fg num) {
		for (int i = 0; i < num.a(); i++) {
			if (!I(num.bj(i))) {
				return false;
			}
		}
		return true;
	}
	public static bool a(char c) {
		return Char.IsWhiteSpace(c);
	}
	/// <summary>
	/// The counter for str starts at 0 when absent. With flag set, calls give str1, str2 and so on.
	/// Without it they give str, str_2, str_3, because the first call stores 2 rather than 1.
	/// </summary>
	public static string a(Hashtable hashtable, string str, bool flag) {
		int i = 0;
		string result = str;
		object o = St.f(hashtable, str);
		if (o != null) {
			i = (int)o;
		}
		if (flag) {
			i += 1;
			result = str + i;
		} else {
			if (i != 0) {
				result = str + "_" + i;
			} else {
				i = 1;
			}
			i += 1;
		}
		o = i;
		St.p(hashtable, str, o);
		return result;
	}
	public static void V(int i, char c, int j, fg lc) {
		fg lc2 = new fg();
		lc2.M(i);
		u(lc2.e(), c, j, lc);
	}
	/// <summary>
	/// Left-pads with c to width i; text already at least i long is written unchanged, so "123"
	/// with width 2 stays "123".
	/// </summary>
	public static void u(string str, char c, int i, fg lc) {
		int length = str.Length;
		if (length >= i) {
			lc.b(str);
			return;
		}
		for (int j = 0; j < i - length; j += 1) {
			lc.T(c);
		}
		lc.b(str);
	}
	public static void k(string str, int i, fg lc) {
		lc.b(str);
		V(i, '0', 2, lc);
	}
	/// <summary>
	/// A '_' goes in front unless str starts with a letter or '_'. Later characters other than
	/// letters, digits, '-', '_' and '.' become '_', so "1a b" gives "_1a_b".
	/// </summary>
	public static void Q(string str, fg lc) {
		if (G(str)) {
			return;
		}
		char c = str[0];
		if (str[0] != '_' && !GG(str[0])) {
			lc.T('_');
		}
		lc.T(c);
		for (int i = 1; i < str.Length; i += 1) {
			c = str[i];
			if (GG(c) || GB(c) || c == '-' || c == '_' || c == '.') {
				lc.T(c);
			} else {
				lc.T('_');
			}
		}
	}
	public static VC N(string str) {
		fg lc = new fg();
		lc.N("The segment with tag ");
		lc.b(str);
		lc.b(" was not found in the specified schema");
		return new VC(1004, lc.e());
	}
	public static VC P(string str) {
		return new VC(1010, str);
	}
	public static VC G(string str, int i) {
		fg lc = new fg();
		lc.N("Segment ");
		lc.b(str);
		lc.b(" does not have an element at position ");
		lc.M(i);
		return new VC(1011, lc.e());
	}
	public static VC Y(string str, int i) {
		fg lc = new fg();
		lc.N("Element at position ");
		lc.M(i);
		lc.b(" in segment ");
		lc.b(str);
		lc.b(" is a composite structure.");
		return new VC(1020, lc.e());
	}
	public static VC T(string str, int i) {
		fg lc = new fg();
		lc.N("Element at position ");
		lc.M(i);
		lc.b(" in segment ");
		lc.b(str);
		lc.b(" is not a composite structure.");
		return new VC(1020, lc.e());
	}
	public static VC a(string str, int i) {
		fg lc = new fg();
		lc.N("Element ");
		lc.b(str);
		lc.b(" does not have a component at position ");
		lc.M(i);
		return new VC(1011, lc.e());
	}
	public static VC V(string str, string str2) {
		fg lc = new fg();
		lc.N("Segment ");
		lc.b(str);
		lc.b(" does not have a value for field ");
		lc.b(str2);
		return new VC(1011, lc.e());
	}
	public static VC Z(string str) {
		return new VC(1044, str);
	}
	public static bool Gh(string str) {
		return new gC(str).c();
	}
	public static bool GG(char c) {
		return Char.IsLetter(c);
	}
	public static bool GB(char c) {
		return Char.IsDigit(c);
	}
	/// <summary>
	/// The loop ends only when a whole pass of the four bY calls leaves the length unchanged.
	/// </summary>
	internal static void Gl(fg str) {
		int length = 0;
		while (length != str.a()) {
			length = str.a();
			str.bY(' ');
			str.bY('\t');
			str.bY('\r');
			str.bY('\n');
		}
	}
	/// <summary>
	/// Never returns normally: it always throws, using code 1000 for IOException and 1099
	/// otherwise, with e kept as the inner exception.
	/// </summary>
	public static VC Gq(Exception e) {
		if (e is System.IO.IOException) {
			throw new VC(e, 1000, e.Message);
		} else {
			throw new VC(e, 1099, e.Message);
		}
	}
}
}
