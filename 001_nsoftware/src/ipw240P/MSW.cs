/*
 * Splits an address list into entries, each with an optional display name and an address with its
 * angle brackets removed. g() consumes one entry per call, keeping its position and parse state in
 * fields, and J() and m() return what that call found. The static s() replaces every list entry of
 * one kind with the parsed entries, and F() joins the entries of one kind back into
 * comma-separated text.
 */
namespace ipw240P {

	using System;

	internal sealed class MSW {
		private int state = 0;
		private int position = 0;
		private int length = 0;
		private char[] chars = null;
		private string address = "";
		private string displayName = "";

		internal MSW (string text) {
			chars = text.ToCharArray();
			length = chars.Length;
		}

		/// <summary>
		/// Commas and semicolons separate entries, except that a comma inside double quotes does
		/// not. A '&lt;' after some text makes that text, minus its surrounding quotes, the display
		/// name. For "Ann" &lt;a@x&gt;, b@y the first call yields Ann and a@x, the second yields an
		/// empty name and b@y, and the third returns false.
		/// </summary>
		public bool g () {
			if (position == length) return false;
			displayName = address = "";
			int start = position;
			int end = position;
			bool inQuotes = false;
			while (position < length) {
				char ch = chars[position++];
				if (char.IsWhiteSpace(ch)) continue;
				if (state == 0) {
					if (ch == ',' || ch == ';') continue;
					start = position - 1;
					state = 1;
				}
				if (state == 1) {
					if (ch == '<' && end > start && !inQuotes) {
						if (chars[start] == '"') start++;
						if (chars[end-1] == '"') end--;
						displayName = new String(chars, start, end - start);
						start = position - 1;
						state = 2;
					} else if (!char.IsWhiteSpace(ch)) {
						if (ch == '"') inQuotes = !inQuotes;
						if ((!inQuotes && ch == ',') || ch == ';') {
							if (chars[start] == '<') start++;
							if (chars[end-1] == '>') end--;
							address = new String(chars, start, end - start);
							state = 0;
							return true;
						}
						if (ch == '\\' & inQuotes && position < length) position++;
					}
					end = position;
				} else if (state == 2) {
					if (!char.IsWhiteSpace(ch)) {
						if (ch == ',' || ch == ';') {
							if (chars[start] == '<') start++;
							if (chars[end-1] == '>') end--;
							address = new String(chars, start, end - start);
							state = 0;
							return true;
						}
					}
					end = position;
				}
			}
			if (start != end) {
				if (chars[start] == '<') start++;
				if (chars[end-1] == '>') end--;
				address = new String(chars, start, end - start);
			}
			return (start != end);
		}

		public string J () {
			return address;
		}

		public string m () {
			return displayName;
		}

		public static void s (eaa list, string text, int kind) {
			for (int i = list.Count - 1;i >= 0;i--) {
				if (((Mye)list[i]).Y() == kind) {
					list.RemoveAt(i);
				}
			}
			MSW parser = new MSW(text);
			while (parser.g()) {
				list.Add(new Mye(parser.m(), parser.J(), "", kind));
			}
		}

		public static string F (eaa list, int kind) {
			eaT builder = new eaT();
			for (int i = 0;i < list.Count;i++) {
				Mye entry = (Mye)list[i];
				if (entry.Y() == kind) {
					if (builder.h() != 0) {
						builder.aj(", ");
					}
					builder.aj(entry.h());
				}
			}
			return builder.Y();
		}
	}
}
