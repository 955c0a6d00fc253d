namespace Records {

// Written from its callers (absent from the repo): one configuration setting, "Name" to read it or "Name=Value" to
// write it. d(name) tests the name, l() tells a read, O() is the value as a boolean, W() and r() as text.
internal sealed class MibSetting {
	private string name;
	private string value;

	public MibSetting(string setting) {
		int eq = setting.IndexOf('=');
		name = (eq < 0 ? setting : setting.Substring(0, eq)).Trim();
		value = eq < 0 ? null : setting.Substring(eq + 1).Trim();
	}

	public bool d(string settingName) { return string.Equals(name, settingName, System.StringComparison.OrdinalIgnoreCase); }
	public bool l() { return value == null; }
	public bool O() { return value == "1" || string.Equals(value, "true", System.StringComparison.OrdinalIgnoreCase); }
	public string W() { return value; }
	public string r() { return value; }
}
}
