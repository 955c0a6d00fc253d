// Absent licence helper, written from its callers. It refuses: no runtime key is found or accepted.
using System;

namespace nsoftware.core {
	internal class ibq42ba {
		internal static string a(int product, Type type, ref int status) {
			status = -1;
			return null;
		}

		internal static string a(int product, Type type, ref int status, ref string info, bool full) {
			status = -1;
			return "";
		}

		internal static string a(int status) {
			return "No licence found (" + status + ").";
		}

		internal static void a(int product, Type type, string runtimeLicense) {
			throw new ibq42cx(901, j2cs.ibq42d.a("Invalid runtime license for " + type.Name + "."));
		}

		internal static void a(int product, Type type, ibq42z license) {
			throw new System.ComponentModel.LicenseException(type, null, "No valid license for " + type.Name + ".");
		}
	}

	internal class ibq42z : System.ComponentModel.License {
		private readonly byte[] key;

		internal ibq42z(byte[] key) {
			this.key = key;
		}

		public override string LicenseKey {
			get { return key == null ? null : System.Text.Encoding.UTF8.GetString(key); }
		}

		public override void Dispose() {
		}
	}
}
