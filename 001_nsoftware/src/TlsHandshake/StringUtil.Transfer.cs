namespace TlsHandshake {
	// Members the async transfer sessions (TransferSession and the FTP/RCP/LDAP engines on it) call.
	internal static partial class StringUtil {
		// A remote path: the name under the directory, one "/" between them.
		public static string _wiG(string directory, string name) {
			if (directory == null || directory.Length == 0) return name;
			return directory.EndsWith("/", System.StringComparison.Ordinal) ? directory + name : directory + "/" + name;
		}
		// The value in hexadecimal digits (no padding).
		public static string _Rbh(int value) { return System.Convert.ToString(value, 16); }
	}
}
