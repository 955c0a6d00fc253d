using System.Text;

namespace PaymentGateway {
  /// <summary>Mutable string field of the engines (set, read, append, cut).</summary>
  internal class TextBuffer {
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
    /// <summary>Keeps length characters from start.</summary>
    public void F(int start, int length) { P(K().Substring(start, length)); }
    public void E(string oldValue, string newValue) { Text.Replace(oldValue, newValue); }
    public int B() { int n; int.TryParse(K(), out n); return n; }
  }

  /// <summary>String/byte conversions of the engines (ISO-8859-1, one byte a character).</summary>
  internal static class ByteTransform {
    private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
    public static byte[] ao(string value) { return Latin1.GetBytes(value ?? ""); }
    public static string G(byte[] data, int offset, int count) { return Latin1.GetString(data, offset, count); }
  }

  /// <summary>A list of the engines' record objects.</summary>
  internal class LineItemList : System.Collections.Generic.List<object> {
    public int R() { return Count; }
    public object B(int index) { return this[index]; }
  }

  /// <summary>A component that receives an engine's error events.</summary>
  internal interface ErrorListener {
    void FireError(int code, string description);
  }

  /// <summary>One Config() request: "Name" reads a field, "Name=value" writes it.</summary>
  internal sealed class FieldRequest {
    private readonly string name, value;
    private readonly bool isGet;
    public FieldRequest(string configuration) {
      int eq = configuration.IndexOf('=');
      isGet = eq < 0;
      name = isGet ? configuration.Trim() : configuration.Substring(0, eq).Trim();
      value = isGet ? "" : configuration.Substring(eq + 1);
    }
    public string Configuration { get { return isGet ? name : name + "=" + value; } }
    public bool P(string field) { return string.Compare(name, field, true) == 0; }
    public bool K() { return isGet; }
    public string h() { return value; }
    public bool N() { return value.Trim().ToLower() == "true" || value.Trim() == "1"; }
  }
}
