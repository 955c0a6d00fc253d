using System;
using System.Text;
using System.Text.RegularExpressions;

namespace CertificateTools {
  // The text codec each command-protocol client holds as AuthConfig.TextEncoder: the client's charset
  // (set by the component or taken from a Content-Type), text to and from bytes in it (UTF-8 while none
  // is set), RFC 2047 encoded words in headers, and header folding. Absent here, written from the
  // clients' calls; the async twin is the base field TransferSession encodes commands with.
  internal class MailTextCodec {
    private static readonly Regex EncodedWord = new Regex(@"=\?([^?\s]+)\?([BbQq])\?([^?\s]*)\?=");
    private static readonly Regex SpaceBetweenWords = new Regex(@"(\?=)\s+(=\?)");
    private static readonly Regex CharsetParameter = new Regex("charset\\s*=\\s*\"?([^\";\\s]+)\"?", RegexOptions.IgnoreCase);
    private string charset = "";

    // ---- charset ----
    public void Reset() { charset = ""; }
    public void SetCharset(string value) { charset = value == null ? "" : value; }
    public void _n1e(string value) { SetCharset(value); }
    public string GetCharset() { return charset; }
    public string _HGf() { return charset; }
    public string _4WE() { return charset; }
    // The charset in force: the one set, else UTF-8.
    public string _24D() { return charset.Length > 0 ? charset : TextEncoder._24D(); }
    // Takes the charset parameter of a Content-Type value, when it has one.
    public void SetContentType(string contentType) {
      Match m = CharsetParameter.Match(contentType == null ? "" : contentType);
      if (m.Success) SetCharset(m.Groups[1].Value);
    }

    // ---- text and bytes ----
    private Encoding GetEncoding() {
      if (charset.Length == 0) return TextEncoder.GetDefaultEncoding();
      try {
        return Encoding.GetEncoding(charset);
      } catch (ArgumentException) {
        return TextEncoder.GetDefaultEncoding();
      }
    }
    public byte[] Encode(string text) { return GetEncoding().GetBytes(text ?? ""); }
    public byte[] GetBytes(string text) { return Encode(text); }
    public byte[] _LSE(string text) { return Encode(text); }
    public string Decode(byte[] data) { return data == null ? "" : GetEncoding().GetString(data); }
    public string _EgB(byte[] data) { return Decode(data); }
    public string _Y3E(byte[] data, int offset, int count) { return GetEncoding().GetString(data, offset, count); }

    // ---- headers ----
    // Decodes RFC 2047 words ("=?utf-8?B?...?=", "=?iso-8859-1?Q?...?="); the white space between two
    // adjacent words goes. A word in an unknown charset is left as it is.
    public string DecodeHeader(string value) {
      if (value == null || value.IndexOf("=?", StringComparison.Ordinal) < 0) return value ?? "";
      value = SpaceBetweenWords.Replace(value, "$1$2");
      return EncodedWord.Replace(value, delegate (Match m) {
        try {
          Encoding encoding = Encoding.GetEncoding(m.Groups[1].Value);
          string text = m.Groups[3].Value;
          byte[] bytes = char.ToUpperInvariant(m.Groups[2].Value[0]) == 'B' ? Convert.FromBase64String(text) : DecodeQ(text);
          return encoding.GetString(bytes);
        } catch (Exception) {
          return m.Value;
        }
      });
    }
    public string _3MC(string value) { return DecodeHeader(value); }

    private static byte[] DecodeQ(string text) {
      ByteBuffer2 result = new ByteBuffer2();
      for (int i = 0; i < text.Length; i++) {
        char c = text[i];
        if (c == '_') result.AppendByte(' ');
        else if (c == '=' && i + 2 < text.Length) {
          result.AppendByte(Convert.ToInt32(text.Substring(i + 1, 2), 16));
          i += 2;
        } else result.AppendByte(c);
      }
      return result.ToArray();
    }

    // Words with characters outside ASCII become base64 encoded words in the charset in force.
    private string EncodeWords(string value) {
      string[] words = value.Split(' ');
      for (int i = 0; i < words.Length; i++) {
        bool ascii = true;
        foreach (char c in words[i]) if (c > 126) { ascii = false; break; }
        if (!ascii) words[i] = "=?" + _24D() + "?B?" + Convert.ToBase64String(Encode(words[i])) + "?=";
      }
      return string.Join(" ", words);
    }

    // Folds a header line at spaces so no line passes width where a space allows; continuation lines
    // start with the space.
    public string FoldHeader(string line, int width) {
      line = EncodeWords(line);
      if (line.Length <= width) return line;
      StringBuilder result = new StringBuilder();
      int start = 0;
      while (line.Length - start > width) {
        int cut = line.LastIndexOf(' ', start + width, width);
        if (cut <= start) cut = line.IndexOf(' ', start + width);
        if (cut <= start) break;
        result.Append(line, start, cut - start).Append("\r\n");
        start = cut;
      }
      return result.Append(line, start, line.Length - start).ToString();
    }

    // An address list (or any header value) after its name, folded after the commas that separate the
    // entries and, within an entry, at spaces.
    public string FoldAddressHeader(string name, string value, int width) {
      string[] entries = (value ?? "").Split(',');
      StringBuilder result = new StringBuilder(name);
      int lineStart = 0;
      for (int i = 0; i < entries.Length; i++) {
        string entry = EncodeWords(i == 0 ? entries[i] : entries[i].TrimStart());
        if (i > 0) {
          result.Append(',');
          if (result.Length - lineStart + 1 + entry.Length > width) {
            result.Append("\r\n");
            lineStart = result.Length;
          }
          result.Append(' ');
        }
        result.Append(entry);
      }
      return result.ToString();
    }
    public string _aoA(string name, string value, int width) { return FoldHeader(name + value, width); }
  }
}
