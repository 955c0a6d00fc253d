using System.Text;

namespace PaymentGateway {
  /// <summary>Mutable string field of the engines (set, read, append, cut).</summary>
  internal partial class TextBuffer {
    protected StringBuilder Text = new StringBuilder();
    public int P(string value) { Text.Clear().Append(value); return 0; }
    public string K() { return Text.ToString(); }
    public void a() { Text.Clear(); }
    public void h(string value) { Text.Append(value); }
    public void y(int value) { Text.Append(value); }
    public int o() { return Text.Length; }
    public char Vd(int index) { return Text[index]; }
    public int Vy(string value) { return K().IndexOf(value); }
    public string Ve(int start) { return K().Substring(start); }
    /// <summary>Keeps the characters from start up to (not including) end.</summary>
    public void F(int start, int end) { P(K().Substring(start, end - start)); }
    public void Keep(int start, int end) { F(start, end); }
    /// <summary>Keeps the characters from start on.</summary>
    public string SubstringFrom(int start) { P(K().Substring(start)); return K(); }
    public void DeleteLeading(int count) { Text.Remove(0, count); }
    public int Set(string value) { return P(value); }
    public string GetText() { return K(); }
    public void Append(string value) { h(value); }
    public void Append(int value) { y(value); }
    public int IndexOf(string value) { return Vy(value); }
    public bool StartsWith(string value) { return K().StartsWith(value, System.StringComparison.Ordinal); }
    public int ToInt() { return B(); }
    public void E(string oldValue, string newValue) { Text.Replace(oldValue, newValue); }
    public int B() { int n; int.TryParse(K(), out n); return n; }
  }

  /// <summary>String/byte conversions of the engines (ISO-8859-1, one byte a character).</summary>
  internal static partial class ByteTransform {
    private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
    public static byte[] ao(string value) { return Latin1.GetBytes(value ?? ""); }
    public static string G(byte[] data, int offset, int count) { return Latin1.GetString(data, offset, count); }
  }

  /// <summary>A list of the engines' record objects.</summary>
  internal partial class LineItemList : System.Collections.Generic.List<object> {
    public int R() { return Count; }
    public object B(int index) { return this[index]; }
    public object L(int index) { return this[index]; }
    public object ItemAt(int index) { return this[index]; }
    public object GetAt(int index) { return this[index]; }
    public int Size() { return Count; }
    public int W(object item) { Add(item); return 0; }
    public int Append(object item) { Add(item); return 0; }
    public int ReplaceAt(object item, int index) { this[index] = item; return 0; }
    /// <summary>Keeps the first count items.</summary>
    public int T(int count) { RemoveRange(count, Count - count); return 0; }
  }

  /// <summary>A list of the engines' values (item indexes, field texts).</summary>
  internal partial class StringList : System.Collections.Generic.List<object> {
    public int L(object item) { Add(item); return 0; }
    public int L() { return base.Count; }
    public int Size() { return base.Count; }
    public int J(int index) { return System.Convert.ToInt32(this[index]); }
    public int Append(string value) { Add(value); return 0; }
    public string GetAt(int index) { return System.Convert.ToString(this[index]); }
    public int SetAt(int index, string value) { this[index] = value; return 0; }
    public int GetIntAt(int index) { int n; int.TryParse(GetAt(index), out n); return n; }
    public int SetIntAt(int index, int value) { this[index] = value.ToString(); return 0; }
    public void RemoveAll() { Clear(); }
    /// <summary>Cuts the list to count slots or pads it with empty ones.</summary>
    public int Resize(int count) {
      if (count < base.Count) RemoveRange(count, base.Count - count);
      while (base.Count < count) Add("");
      return 0;
    }
  }

  /// <summary>A component that receives an engine's error events.</summary>
  internal interface ErrorListener {
    void FireError(int code, string description);
  }

  /// <summary>One Config() request: "Name" reads a field, "Name=value" writes it; "Name[i]" names item i.</summary>
  internal sealed partial class FieldRequest {
    private readonly string name, value, configuration;
    private readonly bool isGet;
    private readonly int index = -1;
    public FieldRequest(string configuration) {
      this.configuration = configuration;
      int eq = configuration.IndexOf('=');
      isGet = eq < 0;
      name = isGet ? configuration.Trim() : configuration.Substring(0, eq).Trim();
      value = isGet ? "" : configuration.Substring(eq + 1);
      int open = name.IndexOf('[');
      if (open > 0 && name.EndsWith("]")) {
        int.TryParse(name.Substring(open + 1, name.Length - open - 2), out index);
        name = name.Substring(0, open);
      }
    }
    /// <summary>The item index, or -1.</summary>
    public int E() { return index; }
    public int i() { int n; int.TryParse(value.Trim(), out n); return n; }
    public string Configuration { get { return configuration; } }
    public bool P(string field) { return string.Compare(name, field, true) == 0; }
    public bool K() { return isGet; }
    public string h() { return value; }
    public string m() { return value; }
    public bool N() { return value.Trim().ToLower() == "true" || value.Trim() == "1"; }
    public bool Matches(string field) { return P(field); }
    public bool IsQuery() { return K(); }
    public bool GetBoolValue() { return N(); }
    public int GetIntValue() { return i(); }
  }
}

namespace PaymentGateway {
  /// <summary>Bytes to text and back in a named charset (Latin-1 when none is named).</summary>
  internal static class BytesDecoder {
    private static System.Text.Encoding Charset(string charset) {
      return string.IsNullOrEmpty(charset) ? System.Text.Encoding.GetEncoding(28591) : System.Text.Encoding.GetEncoding(charset);
    }
    public static string W(byte[] data, string charset) { return data == null ? null : Charset(charset).GetString(data); }
    public static string Decode(byte[] data, string charset) { return W(data, charset); }
    public static byte[] J(string value, string charset) { return value == null ? null : Charset(charset).GetBytes(value); }
  }
}
