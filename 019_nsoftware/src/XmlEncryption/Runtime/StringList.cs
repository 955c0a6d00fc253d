using System.Collections.Generic;

namespace XmlEncryption {
  /// <summary>List of strings used by the namespace and XPath helpers (written from its callers).</summary>
  internal sealed class StringList {
    private readonly List<string> items = new List<string>();
    public int k() { return items.Count; }
    public string k(int index) { return items[index]; }
    public void U(string value) { items.Add(value); }
    public void m() { items.Clear(); }
    public void k(int index, string value) { items[index] = value; }
    public void m(int value) { items.Add(value.ToString(System.Globalization.CultureInfo.InvariantCulture)); }
    public int o(int index) { return int.Parse(items[index], System.Globalization.CultureInfo.InvariantCulture); }
    public int I(string value) { return items.IndexOf(value); }
    public void b(int index) { items.RemoveAt(index); }
    public override string ToString() { return string.Join(",", items.ToArray()); }
  }
}
