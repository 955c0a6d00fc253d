using System.Collections.Generic;
using System.Text;

namespace PaymentGateway {
  /// <summary>Byte buffer the file builder writes its records into (text as ISO-8859-1, one byte a character).</summary>
  internal partial class OutputWriter {
    private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
    // Code page 037 (EBCDIC, US); a character it cannot encode becomes 0.
    private static readonly Encoding Ebcdic = Encoding.GetEncoding(37, new EncoderReplacementFallback("\0"), DecoderFallback.ReplacementFallback);
    private readonly List<byte> data = new List<byte>();

    /// <summary>Sets the text.</summary>
    public int a(string value) { data.Clear(); return G(value); }
    /// <summary>Appends count bytes.</summary>
    public int a(byte[] bytes, int count) { for (int i = 0; i < count; i++) data.Add(bytes[i]); return 0; }
    public int G(string value) { data.AddRange(Latin1.GetBytes(value ?? "")); return 0; }
    public int J(char value) { return G(value.ToString()); }
    public int J() { data.Clear(); return 0; }
    public int o(int value) { return G(value.ToString()); }
    public int d(byte value) { data.Add(value); return 0; }
    public int L(byte[] bytes) { data.AddRange(bytes); return 0; }
    /// <summary>Appends the first count characters.</summary>
    public int y(string value, int count) { return G(value.Substring(0, count)); }
    /// <summary>Appends count copies of a character.</summary>
    public int m(int count, char value) { return G(new string(value, count)); }
    public string K() { return Latin1.GetString(data.ToArray()); }
    public int K(byte[] bytes) { data.Clear(); data.AddRange(bytes); return 0; }
    public byte[] R() { return data.ToArray(); }
    public int u() { return data.Count; }
    public char N(int index) { return (char)data[index]; }
    public bool i(string value) { return K().Contains(value); }
    public static byte LG(char value) { return Ebcdic.GetBytes(new[] { value })[0]; }
  }

  /// <summary>Writes fixed-width fields of the file records.</summary>
  internal partial class ValueEncoder {
    /// <summary>Text in a field of width: alignment 1 pads on the right, 2 on the left; a longer value is cut to width.</summary>
    public int t(OutputWriter record, string value, int width, char padding, int alignment) {
      value = value ?? "";
      if (value.Length > width) value = value.Substring(0, width);
      return record.G(alignment == 2 ? value.PadLeft(width, padding) : value.PadRight(width, padding));
    }
    public int s(OutputWriter record, int value, int width, char padding, int alignment) { return t(record, value.ToString(), width, padding, alignment); }
    /// <summary>A number right-aligned with leading zeros.</summary>
    public int C(OutputWriter record, int value, int width) { return t(record, value.ToString(), width, '0', 2); }
    public int q(OutputWriter record, long value, int width) { return t(record, value.ToString(), width, '0', 2); }

    private bool escapeXml = true, formatted;
    public void SetEscapeXml(bool value) { escapeXml = value; }
    public void SetFormatted(bool value) { formatted = value; }

    /// <summary>Stores a field text of at most max characters in slot index.</summary>
    public int SetValue(StringList list, int index, string value, int max) {
      if (value != null && value.Length > max) throw new GatewayException(503, "Value exceeds the maximum length of " + max + ".");
      return list.SetAt(index, value ?? "");
    }

    /// <summary>Appends &lt;name&gt;value&lt;/name&gt;; an empty value writes nothing.</summary>
    public int WriteElement(TextBuffer buffer, string name, string value) {
      if (string.IsNullOrEmpty(value)) return 0;
      buffer.Append("<" + name + ">" + (escapeXml ? System.Security.SecurityElement.Escape(value) : value) + "</" + name + ">");
      if (formatted) buffer.Append("\r\n");
      return 0;
    }
    public int WriteElement(TextBuffer buffer, string name, int value) { return WriteElement(buffer, name, value.ToString()); }
  }
}
