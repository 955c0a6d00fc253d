using System;
using System.Text;

namespace App.Transfers
{
  /// <summary>
  /// Growable text of the transfer engine. Each char holds one byte when bytes go in or out
  /// (AppendBytes, GetBytes), so binary values (keys, IVs) and text share one buffer.
  /// </summary>
  class TextBuffer
  {
    private StringBuilder text = new StringBuilder();

    public void Clear() { text.Length = 0; }
    public String GetText() { return text.ToString(); }
    public void SetText(String value) { text.Length = 0; text.Append(value); }
    public int GetLength() { return text.Length; }
    public void Append(String value) { text.Append(value); }
    public void AppendChar(char value) { text.Append(value); }
    public void AppendNumber(long value) { text.Append(value); }
    public bool TextEquals(String value) { return text.ToString() == value; }
    public int IndexOf(char value) { return text.ToString().IndexOf(value); }
    public String SubstringFrom(int start) { return text.ToString(start, text.Length - start); }
    public void CopyFrom(TextBuffer other) { SetText(other.GetText()); }
    /// <summary>Keeps the characters from start up to (not including) end.</summary>
    public void KeepRange(int start, int end) { SetText(text.ToString(start, end - start)); }
    public void Trim() { SetText(text.ToString().Trim()); }

    /// <summary>The text as a decimal number (0 when empty).</summary>
    public long ToNumber()
    {
      String value = text.ToString().Trim();
      long number;
      if (value.Length == 0)
        return 0;
      if (!Int64.TryParse(value, out number))
        throw new LibraryException(202, "Invalid number: " + value);
      return number;
    }

    public void AppendBytes(byte[] data) { AppendBytes(data, data == null ? 0 : data.Length); }

    public void AppendBytes(byte[] data, int count)
    {
      for (int i = 0; i < count; i++)
        text.Append((char) data[i]);
    }

    public byte[] GetBytes()
    {
      byte[] data = new byte[text.Length];
      for (int i = 0; i < data.Length; i++)
        data[i] = (byte) text[i];
      return data;
    }
  }

  /// <summary>Byte content of the engine (object data, upload fragments).</summary>
  class ByteBuffer
  {
    private byte[] data = new byte[0];

    public int GetLength() { return data.Length; }
    public byte[] q() { return data; }
    public byte[] p() { return data; }
    public byte[] V() { return data; }
    public void SetData(byte[] value) { data = value ?? new byte[0]; }
    public void Clear() { data = new byte[0]; }
    /// <summary>Sizes the buffer to size bytes (kept when it already has that size).</summary>
    public void Resize(int size) { if (data.Length != size) data = new byte[size]; }
    /// <summary>The bytes from offset to the end.</summary>
    public byte[] GetFrom(int offset) { byte[] rest = new byte[data.Length - offset]; Array.Copy(data, offset, rest, 0, rest.Length); return rest; }
    /// <summary>Takes the first count bytes of source.</summary>
    public void CopyFirst(byte[] source, int count) { data = new byte[count]; Array.Copy(source, data, count); }
  }

  static class ByteComparer
  {
    /// <summary>True when data begins with prefix.</summary>
    public static bool StartsWith(byte[] data, byte[] prefix)
    {
      if (data == null || data.Length < prefix.Length)
        return false;
      for (int i = 0; i < prefix.Length; i++)
        if (data[i] != prefix[i])
          return false;
      return true;
    }
  }

  /// <summary>Byte/string conversion in a named charset (the component's ObjectData).</summary>
  static class ByteStringConverter
  {
    public static String GetString(byte[] data, String charset) { return data == null ? "" : Encoding.GetEncoding(charset).GetString(data); }
    public static byte[] GetBytes(String text, String charset) { return text == null ? null : Encoding.GetEncoding(charset).GetBytes(text); }
  }

  /// <summary>The charsets of the engine: the outgoing one for text it sends, the incoming one for text it receives.</summary>
  class TextCodec
  {
    private Encoding outgoing = Encoding.UTF8, incoming = Encoding.UTF8;
    private String name = "utf-8";

    public void SetOutgoingCharset(String charset) { outgoing = Encoding.GetEncoding(charset); name = charset; }
    public void SetIncomingCharset(String charset) { incoming = Encoding.GetEncoding(charset); }
    public String Name() { return name; }
    public byte[] Encode(String value) { return value == null ? null : outgoing.GetBytes(value); }
    public String Decode(byte[] data) { return incoming.GetString(data); }
    public String Decode(byte[] data, int offset, int count) { return incoming.GetString(data, offset, count); }
  }
}

namespace App.Transfers
{
  /// <summary>The LocalFile path.</summary>
  class PathHolder
  {
    private String path = "";

    public void SetPath(String value) { path = value ?? ""; }
    public String GetPath() { return path; }
    public int GetPathLength() { return path.Length; }
    public void ClearPath() { path = ""; }
  }
}
