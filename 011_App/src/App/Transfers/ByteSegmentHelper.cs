using System;
using System.Text;

namespace App.Transfers
{
  /// <summary>Text/byte conversions of the certificate picker (UTF-8) and the transfer engine.</summary>
  static class ByteSegmentHelper
  {
    public static string Utf8ToString(byte[] data)
    {
      return data == null ? "" : Encoding.UTF8.GetString(data);
    }

    public static byte[] StringToUtf8(string text)
    {
      return text == null ? new byte[0] : Encoding.UTF8.GetBytes(text);
    }

    /// <summary>Raw bytes as text, one char per byte (response bodies in the request log).</summary>
    public static string Latin1ToString(byte[] data)
    {
      return data == null ? "" : Encoding.GetEncoding("ISO-8859-1").GetString(data);
    }

    /// <summary>A copy of length bytes of data from offset.</summary>
    public static byte[] CopyRange(byte[] data, int offset, int length)
    {
      byte[] part = new byte[length];
      Array.Copy(data, offset, part, 0, length);
      return part;
    }

    public static bool EqualsOrdinal(string first, string second)
    {
      return String.Equals(first, second, StringComparison.Ordinal);
    }
  }
}
