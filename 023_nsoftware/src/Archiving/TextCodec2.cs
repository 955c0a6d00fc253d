using System;
using System.Text;
using System.Threading;

namespace Archiving {
  /// <summary>Text to bytes and back in the engine's charset (names as the callers use them).</summary>
  internal static class TextCodec2 {
    public static string Decode(byte[] data, string charset) {
      if (data == null) return null;
      return GetEncoding(charset).GetString(data);
    }

    public static byte[] Encode(string text, string charset) {
      if (text == null) return null;
      return GetEncoding(charset).GetBytes(text);
    }

    public static string s(byte[] data, string charset) { return Decode(data, charset); }

    public static byte[] M(string text, string charset) { return Encode(text, charset); }

    private static Encoding GetEncoding(string charset) {
      if (string.IsNullOrEmpty(charset)) return Encoding.UTF8;
      try {
        return Encoding.GetEncoding(charset);
      } catch (ArgumentException) {
        throw new ArchiveException2(110, "Unsupported charset: " + charset);
      }
    }
  }

  internal static class PathHelper {
    /// <summary>A copy of length bytes from offset; null stays null.</summary>
    public static byte[] CopyRange(byte[] data, int offset, int length) {
      if (data == null) return null;
      byte[] copy = new byte[length];
      Array.Copy(data, offset, copy, 0, length);
      return copy;
    }

    public static byte[] M(byte[] data, int offset, int length) { return CopyRange(data, offset, length); }
  }

  internal static class MonitorHelper {
    public static bool Wait(object syncObj, int milliseconds) {
      return Monitor.Wait(syncObj, milliseconds);
    }
  }

  internal static class NodeInfo {
    /// <summary>An identifier of this machine, as the licence tools ask for it.</summary>
    public static string GetNodeId() {
      return Environment.MachineName;
    }
  }
}
