using System;
using System.Text;

namespace App.Transfers
{
  /// <summary>Text/byte conversions used by the certificate picker (UTF-8).</summary>
  static class ByteSegmentHelper
  {
    public static string aT(byte[] data)
    {
      return data == null ? "" : Encoding.UTF8.GetString(data);
    }

    public static byte[] au(string text)
    {
      return text == null ? new byte[0] : Encoding.UTF8.GetBytes(text);
    }

    public static bool t(string first, string second)
    {
      return String.Equals(first, second, StringComparison.Ordinal);
    }
  }
}
