using System;

namespace FtpClient {
	/// <summary>
	/// One Config() request: "Name" queries a setting, "Name=Value" sets it.
	/// </summary>
	internal sealed partial class SettingAccessor {
		private string name;
		private string value;
		private int index;
		private string item;

		/// <summary>The text inside the brackets of a "Name[item]" setting (a connection id), or null.</summary>
		public string F() { return item; }

		/// <summary>The index of a "Name[i]" setting (0 without one).</summary>
		public int i() { return index; }

		public long K() { return long.Parse(GetString()); }

		public SettingAccessor(string configurationString) {
			int eq = configurationString.IndexOf('=');
			if (eq < 0) {
				name = configurationString.Trim();
			} else {
				name = configurationString.Substring(0, eq).Trim();
				value = configurationString.Substring(eq + 1);
			}
			// "Name[i]" names the i-th item of a list setting.
			int open = name.IndexOf('[');
			if (open > 0 && name.EndsWith("]", StringComparison.Ordinal)) {
				item = name.Substring(open + 1, name.Length - open - 2);
				int.TryParse(item, out index);
				name = name.Substring(0, open);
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

		// The same under the names SmtpMailer calls them.
		public bool i(string settingName) { return Is(settingName); }
		public bool T() { return IsGet(); }
		public bool j() { return GetBool(); }
		public int C() { return GetInt(); }
		public string A() { return GetString(); }
		public string r() { return value ?? ""; }

		public bool GetBool() {
			string v = GetString();
			return v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase);
		}
	}
}
