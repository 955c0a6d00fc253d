/*
 * Turns text such as "a=1; b=\"x;y\"" into a list of NameValuePair entries. ParseDelimited scans
 * the characters with a two-state machine and trims each value. When a name ends in '*' or
 * contains "*0", MergeContinuations groups pairs by the name before the '*', orders them by
 * numeric part index, and decodes the joined value. Directive is an unrelated mutable name/value
 * holder whose appends join text with spaces.
 */
using System;

using Common;

namespace TlsHandshake {
	internal class Directive : CancellableBase {
		public Directive() : this("", "") {
		}
		
		private string name = ""; /* Name */
		private string value = ""; /* Value */
		public Directive(string newName, string newValue) {
			name = newName;
			value = newValue;
		}
		
		public void SetName(string newName) {
			name = newName;
		}
		public string GetName11() {
			return name;
		}
		
		public void SetValue(string newValue) {
			value = newValue;
		}
		public string GetValue() {
			return value;
		}
		
		/// <summary>
		/// A space goes in only between existing text and new text: "" plus "a" gives "a", and "a"
		/// plus "b" gives "a b".
		/// </summary>
		public void AppendValue(string text) {
			if (value.Length > 0) {
				value += " ";
			}
			value += text;
		}
		public void AppendValueWithSeparator(string text, bool separate) {
			// The non-short-circuit & evaluates both sides. With separate false, "a" plus "b"
			// gives "ab".
			if (value.Length > 0 & separate) {
				value += " ";
			}
			value += text;
		}
		public bool MatchesName(string other) {
			return StringUtil._f4b(other, name);
		}
	}

	internal class NameValuePair {
		private const int StateName = 0;
		private const int StateValue = 1;

		/// <summary>
		/// Whitespace is stripped from both ends, then at most one '"' from each end. For example,
		/// ` "a b" ` becomes `a b`.
		/// </summary>
		private static string Slice(char[] chars, int start, int end, bool trimWhitespace, bool trimQuotes) {
			/* Trim leading and trailing WSP's */
			if (trimWhitespace) {
				for (; start < chars.Length; start++) {
					if (!(char.IsWhiteSpace(chars[start]))) {
						break;
					}
				}
				for (; start < end && char.IsWhiteSpace(chars[end - 1]); end--) {
					;
				}
			}

			/* Trim enclosing DQUOTE's */
			if (trimQuotes) {
				if (start < end && chars[start] == '"') {
					start++;
				}
				if (start < end && chars[end - 1] == '"') {
					end--;
				}
			}

			return new string(chars, start, end - start);
		}

		public static ObjectList ParseList(string text) {
			return ParseDelimited(text, ';');
		}

		/// <summary>
		/// Null or empty text yields an empty list. A trailing name with no '=' is dropped.
		/// </summary>
		public static ObjectList ParseDelimited(string text, char delimiter) {
			ObjectList list;
			bool extended;
			int state, start, pos;
			string paramName;
			string paramValue;
			bool quoted;
			char[] chars;
			char c;
			list = new ObjectList();
			extended = false;
			state = start = pos = 0;
			paramName = paramValue = "";
			quoted = false;
			chars = new char[0];
			if (text != null && text.Length > 0) {
				chars = text.ToCharArray();
			}

			start = pos = 0;
			for (; pos < chars.Length; pos++) {
				c = chars[pos];
				switch (state) {
					case StateName: {
						// In the name state, ';' always restarts the name, whatever delimiter was
						// passed.
						if (c == ';') {
							start = pos + 1;
						}
						else if (c == '=') {
							paramName = Slice(chars, start, pos, true, false);
							start = pos + 1;
							state = StateValue;
							// One such name is enough to run the merge over the whole list.
							if (paramName.EndsWith("*", StringComparison.Ordinal) || paramName.Contains("*0")) {
								extended = true;
							}
						}
						break;
					}
					case StateValue: {
						// Quotes toggle a flag, so a delimiter inside quotes stays part of the
						// value. The flag is not reset between parameters.
						if (c == '"') {
							quoted = !quoted;
						}
						else if (c == delimiter && !quoted) {
							paramValue = Slice(chars, start, pos, true, true);
							list.Add((object) new NameValuePair(paramName, paramValue));
							start = pos + 1;
							state = StateName;
						}
						break;
					}
				}
			}
			// The last value has no closing delimiter, so it is taken from start to the end of the
			// text here.
			if (state == StateValue) {
				paramValue = Slice(chars, start, pos, true, true);
				list.Add((object) new NameValuePair(paramName, paramValue));
			}

			if (extended) {
				list = MergeContinuations(list);
			}
			return list;
		}

		/// <summary>
		/// Unstarred names keep their order. For each starred name, every remaining pair with the
		/// same base name, starred or not, is removed and folded into one merged pair.
		/// </summary>
		private static ObjectList MergeContinuations(ObjectList list) {
			ObjectList result;
			NameValuePair first;
			result = new ObjectList();
			while (list.Count > 0) {
				first = (NameValuePair) list[0];
				if (!(first.name.Contains("*"))) {
					result.Add((object) first);
					list.RemoveAt(0);
				}
				else {
					string baseName = BaseName(first.name);
					ObjectList parts = new ObjectList();
					int count = list.Count;
					for (int i = 0; i < count; i++) {
						string partName = ((NameValuePair) list[i]).name;
						if (baseName.Equals(BaseName(partName))) {
							parts.Add(list[i]);
							// After RemoveAt, i and count step back so that the shifted element is
							// not skipped.
							list.RemoveAt(i);
							count--;
							i--;
						}
					}
					SortByName(parts);
					result.Add((object) new NameValuePair(baseName, DecodeExtendedValue(parts)));
				}
			}
			return result;
		}

		/// <summary>
		/// Only a '*' after the first character cuts the name. A name with no '*', or one beginning
		/// with '*', is returned whole.
		/// </summary>
		private static string BaseName(string text) {
			int index;
			index = text.IndexOf('*');
			if (index > 0) {
				text = StringUtil._Cad(text, 0, index);
			}
			return text;
		}

		/// <summary>
		/// Parts are ordered by their numeric index first, so "t*2" sorts before "t*10"; equal
		/// indexes fall back to ordinal order of the full names.
		/// </summary>
		private static void SortByName(ObjectList list) {
			for (int i = 0; i < list.Count - 1; i++) {
				for (int j = i + 1; j < list.Count; j++) {
					string left = ((NameValuePair) list[i]).GetName();
					string right = ((NameValuePair) list[j]).GetName();
					int leftIndex = PartIndex(left);
					int rightIndex = PartIndex(right);
					if (leftIndex > rightIndex || (leftIndex == rightIndex && string.Compare(left, right, StringComparison.Ordinal) > 0)) {
						object temp = list[i];
						list.SetAt(list[j], i);
						list.SetAt(temp, j);
					}
				}
			}
		}

		/// <summary>
		/// Reads the digits right after the first '*': "t*12*" gives 12. "t" and "t*" both give 0,
		/// so "t" sorts before "t*0" by ordinal order.
		/// </summary>
		private static int PartIndex(string text) {
			int n = 0;
			for (int k = text.IndexOf('*') + 1; k > 0 && k < text.Length && text[k] >= '0' && text[k] <= '9'; k++) {
				n = n * 10 + (text[k] - '0');
			}
			return n;
		}

		/// <summary>
		/// Part values are concatenated in sorted order before any decoding.
		/// </summary>
		private static string DecodeExtendedValue(ObjectList parts) {
			string text;
			string charset;
			int firstQuote, secondQuote;
			byte[] data;
			ByteBuffer buffer;
			int pos;
			text = charset = "";
			for (int i = 0; i < parts.Count; i++) {
				text += ((NameValuePair) parts[i]).GetValue();
			}

			firstQuote = text.IndexOf('\'', 0);
			secondQuote = text.IndexOf('\'', firstQuote + 1);
			// The prefix is only stripped when the first quote is at index 1 or later. The text
			// before it becomes the charset, the text between the quotes is discarded, and the
			// rest is decoded.
			if (firstQuote > 0 && secondQuote > firstQuote) {
				charset = StringUtil._Cad(text, 0, firstQuote);
				StringUtil._Cad(text, firstQuote + 1, secondQuote);
				text = StringUtil._05G(text, secondQuote + 1);
			}

			data = StringUtil.EncodeLabel(text);
			buffer = new ByteBuffer();
			buffer.WithEncoding(charset);

			pos = 0;
			while (pos < data.Length) {
				byte current;
				current = data[pos++];
				// Each '%' is replaced by the byte StringUtil's sibling Base64Armor._1qH returns
				// for the two bytes after it, and those two bytes are skipped.
				if (current == (byte) '%') {
					current = Base64Armor._1qH(data, pos);
					pos += 2;
				}
				buffer.AppendByte(current);
			}
			return buffer.ToStringWithEncoding();
		}

		public static bool ContainsName(ObjectList list, string searchName) {
			for (int i = 0; i < list.Count; i++) {
				if (((NameValuePair) list[i]).MatchesName(searchName)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The first match wins. A missing name and an empty value both return "", so ContainsName
		/// is needed to tell them apart.
		/// </summary>
		public static string FindValue(ObjectList list, string searchName) {
			for (int i = 0; i < list.Count; i++) {
				NameValuePair pair = (NameValuePair) list[i];
				if (pair.MatchesName(searchName)) {
					return pair.GetValue();
				}
			}
			return "";
		}

		private string name = ""; /* Name */
		private string value = ""; /* Value */
		public NameValuePair(string newName, string newValue) {
			name = newName;
			value = newValue;
		}

		public void SetName(string newName) {
			name = newName;
		}
		public string GetName() {
			return name;
		}

		public void SetValue(string newValue) {
			value = newValue;
		}
		public string GetValue() {
			return value;
		}

		public bool MatchesName(string other) {
			return StringUtil._f4b(other, name);
		}

		/// <summary>
		/// The value is wrapped in quotes as it stands, without escaping any quote it contains.
		/// </summary>
		public override string ToString() {
			return name + "=\"" + value + "\"";
		}
	}
}
