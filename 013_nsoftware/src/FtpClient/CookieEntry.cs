namespace FtpClient {
	/// <summary>One HTTP cookie the engine sends or received.</summary>
	internal sealed class CookieEntry : SettingsBase {
		public string Name, Value, Expires = "", Domain = "", Path = "";
		public bool Secure;

		public CookieEntry(string name, string value) {
			Name = name;
			Value = value;
		}
	}
}
