using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;

namespace PaymentGateway {
  // Members of the engines' text, list and encoder classes under the names the multi-gateway engine calls them.
  internal partial class TextBuffer {
    private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
    public int a(byte[] data) { return P(Latin1.GetString(data ?? new byte[0])); }
    /// <summary>The text as bytes, one byte a character.</summary>
    public byte[] i() { return Latin1.GetBytes(K()); }
    /// <summary>Sets the text to the first count bytes of data.</summary>
    public int v(byte[] data, int count) { return P(Latin1.GetString(data, 0, Math.Min(count, data.Length))); }
    /// <summary>Appends the base64 form of the first count bytes of data.</summary>
    public int Al(byte[] data, int count) { Text.Append(Convert.ToBase64String(data, 0, count)); return 0; }
    public void o(char c) { Text.Append(c); }
    public void Append(char c) { Text.Append(c); }
    public void AppendEscaped(string value) { Text.Append(System.Security.SecurityElement.Escape(value ?? "")); }
    /// <summary>Appends the first count characters of value.</summary>
    public void K(string value, int count) { Text.Append((value ?? "").Substring(0, Math.Min(count, (value ?? "").Length))); }
    public void d(long value) { Text.Append(value); }
    /// <summary>Keeps the characters from start on.</summary>
    public void R(int start) { SubstringFrom(start); }
    public int R(string value, int start) { return K().IndexOf(value, start, StringComparison.Ordinal); }
    public int T(char c, int start) { return K().IndexOf(c, start); }
    public int Vb(char c) { return K().IndexOf(c); }
    public int VJ(string value) { return K().LastIndexOf(value, StringComparison.Ordinal); }
    /// <summary>Keeps the first count characters.</summary>
    public void VP(int count) { if (count < Text.Length) Text.Length = Math.Max(count, 0); }
    public void Va(int count) { DeleteLeading(Math.Min(count, Text.Length)); }
    public void Vf(char c) { P(K().Replace(c.ToString(), "")); }
    public void VU(string value) { Text.Append(HttpUtility.UrlEncode(value ?? "")); }
    public void Vo(string value) { AppendEscaped(value); }
    public bool Vh(string value) { return K() == value; }
    public bool VV(string value) { return string.Equals(K(), value, StringComparison.OrdinalIgnoreCase); }
    public bool Vm(string value) { return K().EndsWith(value, StringComparison.Ordinal); }
    public bool Vt(string value) { return K().IndexOf(value, StringComparison.Ordinal) >= 0; }
    public void m() { P(K().Trim()); }
    public void X() { P(K().Trim()); }
    public void q() { P(K().ToLowerInvariant()); }
    public void d() { P(K().ToUpperInvariant()); }
  }

  internal partial class StringList {
    public int o(string value) { Add(value ?? ""); return 0; }
    public string G(int index) { return index >= 0 && index < base.Count ? Convert.ToString(this[index]) : ""; }
    public void C() { Clear(); }
    public int C(string value) { for (int i = 0; i < base.Count; i++) if (G(i) == value) return i; return -1; }
    public int K(int count) { return Resize(count); }
    /// <summary>The length of item index.</summary>
    public int d(int index) { return G(index).Length; }
  }

  internal partial class LineItemList {
    public int F(object item, int index) { return ReplaceAt(item, index); }
    public int P(int index) { RemoveAt(index); return 0; }
  }

  internal partial class ValueEncoder {
    /// <summary>An element with escaped text; empty text writes nothing.</summary>
    public int E(TextBuffer buffer, string name, string value) { return B(buffer, name, value, false); }
    /// <summary>An element with escaped text; with writeEmpty an empty element is written too.</summary>
    public int B(TextBuffer buffer, string name, string value, bool writeEmpty) {
      return escapeXml ? XmlValueWriter.WriteElementValue(buffer, name, value, writeEmpty) : XmlElementWriter.WriteElement(buffer, name, value, writeEmpty);
    }
    public int a(TextBuffer buffer, string name, int value) { return XmlElementWriter.WriteElement(buffer, name, value); }
    /// <summary>An element around content that is already XML, with one optional attribute.</summary>
    public int l(TextBuffer buffer, string name, string content, bool escape, string attribute, string attributeValue, bool writeEmpty) {
      if (!writeEmpty && string.IsNullOrEmpty(content)) return 0;
      buffer.h("<" + name + (string.IsNullOrEmpty(attribute) ? "" : " " + attribute + "=\"" + System.Security.SecurityElement.Escape(attributeValue) + "\"") + ">");
      if (escape) buffer.AppendEscaped(content); else buffer.h(content);
      buffer.h("</" + name + ">");
      return 0;
    }
    public void R(bool escape) { SetEscapeXml(escape); }
    public void T(bool escape) { SetEscapeXml(escape); }
    public void y(bool value) { SetFormatted(value); }
    /// <summary>Replaces XML character references and entities in the text by the characters.</summary>
    public void u(TextBuffer text) { text.P(HttpUtility.HtmlDecode(text.K())); }
    /// <summary>Decodes URL encoding in the text.</summary>
    public void F(TextBuffer text) { text.h(); }
  }

  internal static partial class ByteTransform {
    public static string @as(byte[] data) { return data == null ? "" : Latin1.GetString(data); }
    public static bool @as(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }
    public static byte[] ad(string value) { return Encoding.UTF8.GetBytes(value ?? ""); }
    public static string y(string value, int start, int end) { return value.Substring(start, end - start); }
    public static bool aE(string contentType) { return !string.IsNullOrEmpty(contentType); }
    /// <summary>Mode 9: XML character references and entities replaced by the characters.</summary>
    public static string a(int mode, string value) {
      if (mode == 9) return HttpUtility.HtmlDecode(value ?? "");
      throw new GatewayException(-1, "Unsupported text transform " + mode + ".");
    }
    /// <summary>Mode 6 MD5, 7 SHA-1, 8 lower-case hex of the bytes.</summary>
    public static byte[] J(int mode, byte[] data) {
      switch (mode) {
        case 6: using (MD5 md5 = MD5.Create()) return md5.ComputeHash(data);
        case 7: using (SHA1 sha = SHA1.Create()) return sha.ComputeHash(data);
        case 8: return Encoding.ASCII.GetBytes(string.Concat(data.Select(b => b.ToString("x2"))));
        default: throw new GatewayException(-1, "Unsupported byte transform " + mode + ".");
      }
    }
  }

  /// <summary>A text read by position.</summary>
  internal sealed class StringCursor {
    private string text = "";
    public void ft(string value) { text = value ?? ""; }
    /// <summary>count characters from start, one byte a character.</summary>
    public byte[] a(int start, int count) { return Encoding.GetEncoding(28591).GetBytes(text.Substring(start, count)); }
  }

  /// <summary>The current local date and time in parts.</summary>
  internal sealed partial class CurrentDateParts {
    private DateTime time;
    private CurrentDateParts(DateTime time) { this.time = time; }
    public static CurrentDateParts X() { return new CurrentDateParts(DateTime.Now); }
    public int P() { return time.Year; }
    public int C() { return time.Month; }
    public int N() { return time.Day; }
    public int G() { return time.Hour; }
    public int o() { return time.Minute; }
    public int d() { return time.Second; }
    /// <summary>yyyyMMddHHmmss, or the given format.</summary>
    public string X(string format) { return time.ToString(string.IsNullOrEmpty(format) ? "yyyyMMddHHmmss" : format, System.Globalization.CultureInfo.InvariantCulture); }
  }

  internal static class CardTypeResolver {
    /// <summary>The card type of a number (the Cardvalidator numbering).</summary>
    public static int J(string number) {
      string digits = new string((number ?? "").Where(char.IsDigit).ToArray());
      return digits.Length == 0 ? 0 : ValidatorCore.TypeOf(digits);
    }
  }

  /// <summary>RC2 with the key sizes the caller sets.</summary>
  internal sealed class Rc2Algorithm : RC2 {
    private readonly RC2 inner = RC2.Create();
    public override int KeySize { get { return inner.KeySize; } set { inner.KeySize = value; base.KeySizeValue = value; } }
    public override ICryptoTransform CreateEncryptor(byte[] key, byte[] iv) { inner.Padding = Padding; inner.Mode = Mode; return inner.CreateEncryptor(key, iv); }
    public override ICryptoTransform CreateDecryptor(byte[] key, byte[] iv) { inner.Padding = Padding; inner.Mode = Mode; return inner.CreateDecryptor(key, iv); }
    public override void GenerateKey() { inner.GenerateKey(); KeyValue = inner.Key; }
    public override void GenerateIV() { inner.GenerateIV(); IVValue = inner.IV; }
  }

  /// <summary>One part of a multipart form: its name, disposition, content type and headers.</summary>
  internal partial class FormContentBase : ICloneable {
    private string name = "", disposition = "", contentType = "";
    protected internal System.Collections.Hashtable all = new System.Collections.Hashtable();
    public void P(string value) { name = value ?? ""; }
    public string J() { return name; }
    public void K(string value) { disposition = value ?? ""; }
    public virtual void SetContentType(string value) { contentType = value ?? ""; }
    protected internal virtual string GetPrefix() { return ""; }
    public virtual object Clone() { return MemberwiseClone(); }
  }

  /// <summary>A component whose engine reports errors to it.</summary>
  internal interface IPaymentComponent : ComponentHost {}
}
