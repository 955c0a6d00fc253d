/*
 * String helpers: reading a value at a path of a dFV, filling '%' placeholders in a format, and
 * parsing a leading integer.
 */
namespace ipw240P {
	sealed class dBx {
		/// <summary>
		/// Calls XW(path), then returns Wx(). It returns an empty string instead when Xm(path) is
		/// false or when XW throws dxQ.
		/// </summary>
		public string g(dFV document, string path) {
			if(document.Xm(path)) {
				try {
					document.XW(path);
					return document.Wx();
				}
				catch(dxQ) {
					return "";
				}
			}
			else
				return "";
		}

		public string h(dFV document, string pathFormat, int index) {
			// index is zero-based and the +1 makes it one-based, so index 0 with the format
			// "item%d" gives "item1".
			string path = dBx.X(pathFormat, new int[]{index+1});
			return this.g(document, path);
		}

		public string t(dFV document, string basePath, string name) {
			dSr builder = new dSr();
			// An empty basePath is replaced by "/" plus WW(), read after XW("/"). name is then
			// appended directly, with no separator added.
			if(basePath.Length == 0) {
				try {
					document.XW("/");
				}
				catch(dxQ) {
					return "";
				}
				builder.CL("/");
				builder.CL(document.WW());
			}
			else
				builder.CL(basePath);

			builder.CL(name);
			return this.g(document, builder.Y());
		}

		public static string X(string format, int[] values) {
			string[] texts = new string[values.Length];
			for(int i = 0; i < values.Length; i++) {
				texts[i] = values[i].ToString() ?? "";
			}

			return dBx.Y(format, texts);
		}

		public static string Y(string format, string[] values) {
			string result = "";
			int valueIndex = 0;
			for(int pos = 0; pos < format.Length; pos++) {
				if(format[pos] == '%') {
					if(valueIndex < values.Length)
						result += values[valueIndex];

					// The character after each '%' is skipped, so "a%d/b%d" with {"1","2"} gives
					// "a1/b2". A placeholder with no value left adds nothing.
					pos += 1;
					valueIndex += 1;
				}
				else
					result += format[pos].ToString();

			}

			return result;
		}

		/// <summary>
		/// Reads an optional '-' and then digits, stopping at the first non-digit. For example,
		/// "-12ab" gives -12, and null or "" gives 0.
		/// </summary>
		public int Cj(string text) {
			if(text == null || text.Length == 0)
				return 0;

			int value;
			int sign = 1;
			int pos = 0;
			if('-' == text[0]) {
				sign = -1;
				pos += 1;
			}

			value = 0;
			for(; pos < text.Length; pos++) {
				if(text[pos] < '0' || text[pos] > '9')
					return sign * value;

				value = 10 * value + (text[pos] - 48);
			}

			return sign * value;
		}
	}

}
