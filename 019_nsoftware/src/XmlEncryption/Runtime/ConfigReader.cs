using System;

namespace XmlEncryption {
  /// <summary>One "Name" (query) or "Name=Value" (set) configuration setting, as the engines read it (written from its callers).</summary>
  internal sealed class ConfigReader {
    private readonly string name;
    private readonly string value;

    private readonly int index = -1;

    public ConfigReader(string setting) {
      int eq = setting.IndexOf('=');
      if (eq < 0) { name = setting.Trim(); value = null; }
      else { name = setting.Substring(0, eq).Trim(); value = setting.Substring(eq + 1); }
      // An indexed setting, "Name[2]": the name without the index, the index apart.
      int open = name.IndexOf('[');
      if (open > 0 && name.EndsWith("]", StringComparison.Ordinal) && int.TryParse(name.Substring(open + 1, name.Length - open - 2), out index)) name = name.Substring(0, open);
      else index = -1;
    }

    /// <summary>Whether this setting has the given name.</summary>
    public bool S(string settingName) { return string.Equals(name, settingName, StringComparison.OrdinalIgnoreCase); }
    /// <summary>The index of an indexed setting (-1 when none).</summary>
    public int H() { return index; }
    /// <summary>Whether the setting is a query (no value given).</summary>
    public bool b() { return value == null; }
    public string f() { return value ?? ""; }
    public bool l() { string v = f().Trim(); return v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase); }
    public int n() { return int.Parse(f().Trim(), System.Globalization.CultureInfo.InvariantCulture); }
    public long S() { return long.Parse(f().Trim(), System.Globalization.CultureInfo.InvariantCulture); }
    public string Name { get { return name; } }
  }
}
