using System;
using System.Text;

namespace XmlEncryption {
  /// <summary>Base of the key containers (written from its callers): cloneable, with the code page of the keys' string forms.</summary>
  internal abstract class KeyContainerBase : ICloneable {
    public abstract object Clone();
    public string GetEncoding() { return "UTF-8"; }
  }

  /// <summary>The ElGamal key parts as the engine takes them: prime P, generator G, public value Y, private value X.</summary>
  internal sealed class KeyParameterSet {
    public byte[] P, G, Y, X;
  }

  /// <summary>Byte helpers of the key containers (written from their callers).</summary>
  internal static class StringUtils {
    public static byte[] ExtractBytes(byte[] source, int offset, int length) {
      byte[] r = new byte[length];
      Array.Copy(source, offset, r, 0, length);
      return r;
    }
  }

  /// <summary>
  /// The rest of BufferCipher (Utils2.cs): the length-prefixed fields and the PEM armour of the key containers.
  /// A field is a 2-byte big-endian length and the bytes.
  /// </summary>
  internal sealed partial class BufferCipher {
    public static void AppendField(ByteBuffer3 list, ByteBuffer3 field) {
      int n = field.GetLength();
      list.m(new byte[] { (byte)(n >> 8), (byte)n });
      list.m(field.GetBytes());
    }

    public static void ReadField(ByteBuffer3 list, ByteBuffer3 field) {
      if (list.GetLength() < 2) throw new ArchiveException(122, "The specified key is invalid.");
      int n = list.EU(0) << 8 | list.EU(1);
      if (list.GetLength() < 2 + n) throw new ArchiveException(122, "The specified key is invalid.");
      field.W(list.Ex(2), n);
      list.Ev(2 + n);
    }

    public static void EncodePem(byte[] data, int length, string label, ByteBuffer3 output) {
      string body = Convert.ToBase64String(data, 0, length, Base64FormattingOptions.InsertLineBreaks).Replace("\r\n", "\n");
      output.SetText("-----BEGIN " + label + "-----\n" + body + "\n-----END " + label + "-----\n");
    }

    public static void DecodePem(string text, string label, ByteBuffer3 output) {
      string begin = "-----BEGIN " + label + "-----", end = "-----END " + label + "-----";
      int b = text.IndexOf(begin, StringComparison.Ordinal), e = text.IndexOf(end, StringComparison.Ordinal);
      if (b < 0 || e < b) throw new ArchiveException(122, "The specified key is invalid.");
      try { output.SetBytes(Convert.FromBase64String(text.Substring(b + begin.Length, e - b - begin.Length).Trim())); }
      catch (FormatException) { throw new ArchiveException(122, "The specified key is invalid."); }
    }
  }
}
