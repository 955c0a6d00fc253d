/*
 * Stores string values under case-insensitive names and keeps every value added. Each name is
 * lowercased, table maps it to an aB list of values, and names records it once, when its first
 * value arrives.
 */
namespace calvoTro {
  internal sealed class XHH {
    private aB names = new aB();
    private System.Collections.Hashtable table = new System.Collections.Hashtable();

    public XHH() {}

    public void N() {
      table.Clear();
      this.names.d(0);
    }

    public void r(string name, string value) {
      name = name.ToLower();
      calvoTro.aB values = c(name);

      if (values == null) {
        values = new calvoTro.aB();
        table[name] = values;
        names.Add(name);
      }
      values.Add(value);
    }

    public calvoTro.aB Y() {
      return names;
    }

    public calvoTro.aB c(string name) {
      name = name.ToLower();
      return (calvoTro.aB) table[name];
    }

    /// <summary>
    /// Returns the first value stored for the name, or null when the name is absent or its list is
    /// empty.
    /// </summary>
    public string N(string name) {
      calvoTro.aB values = c(name);

      if (values == null || values.Q() == 0) return null;
      return (string) values.k(0);
    }

    public override string ToString() {
      calvoTro.Lt result = new calvoTro.Lt();

      // Writes one "name: value" line ending in CR LF per stored value, with names lowercased.
      System.Collections.IEnumerator keys = calvoTro.St.Q(table);

      while (keys.MoveNext()) {
        string name = (string) keys.Current;
        calvoTro.aB values = c(name);

        for (int i = 0; i < values.Q(); i++) {
          result.Cq(name + ": " + (string) values.k(i) + "\r\n");
        }
      }

      return result.Cm();
    }
  }
}
