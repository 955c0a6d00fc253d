// Absent runtime helper, written from its callers: conversions between the string wrapper and bytes.
using nsoftware.core.j2cs;

namespace nsoftware.core {
	internal class ibq42bt {
		internal static byte[] c(ibq42d text) {
			return text == null ? null : System.Text.Encoding.UTF8.GetBytes(ibq42d.a(text));
		}

		internal static ibq42d c(byte[] data) {
			return ibq42d.a(data == null ? "" : System.Text.Encoding.UTF8.GetString(data));
		}

		internal static ibq42d c(byte[] data, int offset, int length) {
			return ibq42d.a(System.Text.Encoding.UTF8.GetString(data, offset, length));
		}

		internal static bool b(byte[] first, byte[] second) {
			if (first.Length != second.Length) {
				return false;
			}
			for (int i = 0; i < first.Length; i++) {
				if (first[i] != second[i]) {
					return false;
				}
			}
			return true;
		}

		internal static ibq42d a(int number) {
			return ibq42d.a(number.ToString());
		}

		internal static int g(ibq42d text) {
			return int.Parse(ibq42d.a(text));
		}

		internal static ibq42d g(byte[] data) {
			return c(data);
		}
	}
}
