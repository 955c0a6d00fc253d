using Microsoft.Win32;

namespace FtpClient {
	/// <summary>Reads a value of the current user's registry (Windows); throws where it is absent.</summary>
	internal static class RegistryReader {
		public static string ReadValue(string keyPath, string name) {
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyPath)) {
				return key.GetValue(name).ToString();
			}
		}
	}
}
