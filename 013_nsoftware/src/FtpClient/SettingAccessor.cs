using System;

namespace FtpClient {
	/// <summary>
	/// One Config() request: "Name" queries a setting, "Name=Value" sets it.
	/// </summary>
	internal sealed class SettingAccessor {
		private string name;
		private string value;

		public SettingAccessor(string configurationString) {
			int eq = configurationString.IndexOf('=');
			if (eq < 0) {
				name = configurationString.Trim();
			} else {
				name = configurationString.Substring(0, eq).Trim();
				value = configurationString.Substring(eq + 1);
			}
		}

		public bool Is(string settingName) {
			return string.Equals(name, settingName, StringComparison.OrdinalIgnoreCase);
		}

		public bool IsGet() {
			return value == null;
		}

		public bool IsQuery() {
			return IsGet();
		}

		public string GetName() {
			return name;
		}

		public string GetRawValue() {
			return value;
		}

		public string GetString() {
			return value == null ? "" : value.Trim();
		}

		public int GetInt() {
			return int.Parse(GetString());
		}

		public bool GetBool() {
			string v = GetString();
			return v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase);
		}
	}
}
