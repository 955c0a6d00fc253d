using System;

namespace zalveZo
{
	/// <summary>
	/// This class is used to work with an HTTP message at the raw level.
	/// </summary>
	internal sealed class JlA
	{
		private static bool IsBlank(char ch) {
			return ch == ' ' || ch == '\t';
		}

		public void D(string value) {
			rawHeaders = value;
		}

		// Returns the number of parsed header lines.
		public int l() {
			return headers.Count;
		}

		// These methods return the name and the value of a parsed header line.
		public string X(int index) {
			return ((JAE) headers[index]).F();
		}

		public string V(int index) {
			return ((JAE) headers[index]).D();
		}

		public void i() {
			s(headers, rawHeaders);
		}

		// This method extracts the header field name from a header line.
		internal static string Q(string line) {
			// A line that starts with a blank is a continuation line, so it has no field name.
			if (!(line != null && line.Length > 0) || IsBlank(line[0]))
				return "";
			int colon = line.IndexOf(':');
			if (colon == -1) {
				colon = line.Length;
			}
			return KQJ.s(line, 0, colon);
		}

		// This method extracts the header field value from a header line.
		internal static string n(string line) {
			// A continuation line is returned whole. Otherwise ": " is preferred, so a single
			// leading space is skipped.
			if (!(line != null && line.Length > 0) || IsBlank(line[0]))
				return KQJ.oI(line, 0);
			int colon = line.IndexOf(": ", StringComparison.Ordinal);
			if (colon != -1)
				return KQJ.oI(line, colon + 2);
			colon = line.IndexOf(':');
			if (colon == -1) return "";
			return KQJ.oI(line, colon + 1);
		}

		// This method populates an array list with header lines from a header section.
		public static void s(KQl list, string section) {
			H(list, section, null);
		}

		// This method populates an array list with header lines from a header section.
		public static void H(KQl list, string section, string[] error) {
			list.Clear();
			if (!(section != null && section.Length > 0)) {
				return;
			}
			int pos = 0;
			while (pos < section.Length) {
				string line = "";
				// Lines are joined while the next line starts with a space or tab, which are
				// folded continuations. Their CRLF is kept inside the value.
				while (pos < section.Length) {
					int end = section.IndexOf("\r\n", pos, StringComparison.Ordinal);
					if (end == -1) {
						int start = pos;
						pos = section.Length;
						line += KQJ.oI(section, start);
						break;
					}
					line += KQJ.s(section, pos, end);
					pos = end + 2;
					if (pos == section.Length || !IsBlank(section[pos]))
						break;
					line += "\r\n";
				}
				if (line.Length == 0) {
				} else {
					int colon = 0;
					bool quoted = false;
					// A colon inside double quotes does not end the name.
					for (; colon < line.Length; colon++) {
						char ch = line[colon];
						if (ch == '"')
							quoted = !quoted;
						if (ch == ':' && !quoted) {
							break;
						}
					}
					// A line with no unquoted colon is skipped. Only the most recent such error is
					// kept in error[0].
					if (!(colon < line.Length)) {
						if (error != null) error[0] = "Invalid header line '" + line + "'.";
						continue;
					}
					string name = KQJ.s(line, 0, colon++);
					name = name.Trim();
					while (colon < line.Length && IsBlank(line[colon])) colon++;
					string value = KQJ.oI(line, colon);
					value = value.Trim();
					// A line with no name adds its value to the previous header. A nameless line
					// appearing first depends on KQz.B with an empty list.
					if (name.Length == 0) {
						((JAE) KQz.B(list)).s(value);
					} else
						list.Add(new JAE(name, value));
				}
			}
		}

		public static string B(KQl list) {
			string result = "";
			for (int index = 0; index < list.Count; index++) {
				JAE header = (JAE) list[index];
				if (header.F().Length > 0) {
					result += header.F() + ":";
				}
				// A header with an empty name is written as " value", which parses back as a
				// continuation of the header before it.
				result += " " + header.D() + "\r\n";
			}
			return result;
		}

		// This method is used to check if a header is present.
		public static bool D(KQl list, string name) {
			for (int index = 0; index < list.Count; index++) {
				JAE header = (JAE) list[index];
				if (header.M(name)) {
					return true;
				}
			}
			return false;
		}

		public static JAE X(KQl list, string name) {
			if (list == null) {
				return null;
			}
			for (int index = 0; index < list.Count; index++) {
				JAE header = (JAE) list[index];
				if (header.M(name)) {
					return header;
				}
			}
			return null;
		}

		public static string M(string text) {
			string result = "";
			int pos = 0;
			while (pos < text.Length) {
				int end = text.IndexOf("\r\n", pos, StringComparison.Ordinal);
				if (end < 0) {
					result += KQJ.oI(text, pos);
					pos = text.Length;
				} else {
					result += KQJ.s(text, pos, end);
					pos = end + 2;
					// A CRLF followed by a blank is dropped, which unfolds continuation lines.
					// Other line breaks are kept.
					if (pos < text.Length && !IsBlank(text[pos])) {
						result += "\r\n";
					}
				}
			}
			return result;
		}

		internal JlA() {
		}

		internal JlA(string strResponse) {
			D(strResponse);
			i();
		}

		private string rawHeaders = "";
		private KQl headers = new KQl();
	}
}
