using System;

namespace NamedPipes {
  // One configuration request, "Name" (a query) or "Name=Value" (a setting), as the engines' GetConfigAsync
  // chain receives it; each level answers the names it knows, the root answers null for the rest.
  internal class PipeCommand {
    private readonly string name;
    private readonly string value;

    public PipeCommand(string request) {
      request = request ?? "";
      int i = request.IndexOf('=');
      name = (i < 0 ? request : request.Substring(0, i)).Trim();
      value = i < 0 ? null : request.Substring(i + 1).Trim();
    }

    public string GetName() { return name; }
    public bool IsName(string a) { return string.Equals(name, a, StringComparison.OrdinalIgnoreCase); }
    public bool HasName(string a) { return IsName(a); }
    public bool IsQuery() { return value == null; }
    public bool IsLookup() { return IsQuery(); }
    public string GetValue() { return value ?? ""; }
    public int GetInt() { return int.Parse(GetValue()); }
    public int GetIntValue() { return GetInt(); }
    public bool GetBool() { string v = GetValue().ToLowerInvariant(); return v == "true" || v == "1" || v == "on"; }
  }
}
