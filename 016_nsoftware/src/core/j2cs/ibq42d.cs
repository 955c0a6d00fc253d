// Absent runtime class, written from its callers: the immutable string wrapper the engines pass around.
namespace nsoftware.core.j2cs {
	internal sealed class ibq42d {
		private readonly string value;

		public ibq42d(string value) {
			this.value = value ?? "";
		}

		public ibq42d(byte[] data, int offset, int length) {
			value = System.Text.Encoding.UTF8.GetString(data, offset, length);
		}

		public static ibq42d a(string value) {
			return new ibq42d(value);
		}

		public static string a(ibq42d value) {
			return value == null ? null : value.value;
		}

		/// <summary>The same two conversions under the readable names the Account control uses.</summary>
		public static ibq42d Wrap(string value) {
			return a(value);
		}

		public static string Unwrap(ibq42d value) {
			return a(value);
		}

		public static ibq42d a(ibq42d first, ibq42d second) {
			return new ibq42d(a(first) + a(second));
		}

		public int b() {
			return value.Length;
		}

		public char b(int index) {
			return value[index];
		}

		public bool c(string other) {
			return value.Equals(other);
		}

		public bool e(string other) {
			return value.Equals(other, System.StringComparison.OrdinalIgnoreCase);
		}

		public int f(string part) {
			return value.IndexOf(part, System.StringComparison.Ordinal);
		}

		public bool b(string suffix) {
			return value.EndsWith(suffix, System.StringComparison.Ordinal);
		}

		/// <summary>The text as UTF-8 bytes.</summary>
		public byte[] d() {
			return System.Text.Encoding.UTF8.GetBytes(value);
		}

		public bool g(string prefix) {
			return value.StartsWith(prefix, System.StringComparison.Ordinal);
		}

		public string a(int start) {
			return value.Substring(start);
		}

		public string a(int start, int end) {
			return value.Substring(start, end - start);
		}

		/// <summary>Trimmed copy.</summary>
		public ibq42d a() {
			return new ibq42d(value.Trim());
		}

		/// <summary>Lower-case text.</summary>
		public string c() {
			return value.ToLowerInvariant();
		}

		public int b(string part, int from) {
			return value.IndexOf(part, from, System.StringComparison.Ordinal);
		}

		public override string ToString() {
			return value;
		}
	}
}
