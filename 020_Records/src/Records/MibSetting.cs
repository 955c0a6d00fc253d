namespace Records {

// Written from its callers (absent from the repo): one configuration setting, "Name" to read it or "Name=Value" to
// write it. IsNamed(name) tests the name, IsQuery() tells a read, GetBoolValue() is the value as a boolean, GetValue() and
// GetTrimmedValue() as text.
internal sealed class MibSetting {
	private string name;
	private string value;

	public MibSetting(string setting) {
		int eq = setting.IndexOf('=');
		name = (eq < 0 ? setting : setting.Substring(0, eq)).Trim();
		value = eq < 0 ? null : setting.Substring(eq + 1).Trim();
	}

	public bool IsNamed(string settingName) { return string.Equals(name, settingName, System.StringComparison.OrdinalIgnoreCase); }
	public bool IsQuery() { return value == null; }
	public bool GetBoolValue() { return value == "1" || string.Equals(value, "true", System.StringComparison.OrdinalIgnoreCase); }
	public string GetValue() { return value; }
	public string GetTrimmedValue() { return value; }
}
}
