using System;
using System.IO;
using System.Text;

namespace XmlEncryption {
  /// <summary>Callbacks every engine event interface builds on (written from its callers; no member is called through it).</summary>
  internal interface IBaseCallbacks {}

  /// <summary>Hash names, hex/base64 text coding and file checks the engines use (written from its callers).</summary>
  internal static class Base64Codec {
    private static readonly string[] HashNames = { "SHA1", "SHA224", "SHA256", "SHA384", "SHA512", "RIPEMD160", "MD2", "MD5", "MD5SHA1" };

    /// <summary>The hash name of an RSAHashAlgorithms value.</summary>
    public static string c(int hashAlgorithm) {
      if (hashAlgorithm < 0 || hashAlgorithm >= HashNames.Length) throw new EngineException(101, "Unsupported hash algorithm.");
      return HashNames[hashAlgorithm];
    }

    /// <summary>Decodes hex text into output.</summary>
    public static void c(string hex, ByteBuffer output) {
      output.e(HexDecode(hex));
    }

    /// <summary>Encodes the first count bytes as hex text into output.</summary>
    public static void U(byte[] data, int count, ByteBuffer output) {
      output.l(HexEncode(data, 0, count));
    }

    /// <summary>Encodes data for the given encoding (1 base64, 2 hex).</summary>
    public static byte[] v(int encoding, byte[] data, int offset, int count) {
      string text = encoding == 1 ? Convert.ToBase64String(data, offset, count) : HexEncode(data, offset, count);
      return Encoding.ASCII.GetBytes(text);
    }

    /// <summary>Decodes data in the given encoding (1 base64, 2 hex).</summary>
    public static byte[] G(int encoding, byte[] data, int offset, int count) {
      string text = Encoding.ASCII.GetString(data, offset, count);
      return encoding == 1 ? Convert.FromBase64String(text) : HexDecode(text);
    }

    public static bool b(string path) { return File.Exists(path); }
    public static long X(string path) { return new FileInfo(path).Length; }
    public static bool f(char value) { return Uri.IsHexDigit(value); }
    public static bool k(string text) {
      if (text.Length % 2 != 0) return false;
      foreach (char ch in text) if (!Uri.IsHexDigit(ch)) return false;
      return true;
    }

    /// <summary>Whether a key string is in XML (RSAKeyValue) form.</summary>
    public static bool l(string value) { return value.TrimStart().StartsWith("<", StringComparison.Ordinal); }

    /// <summary>Refuses an algorithm that has no FIPS approved implementation.</summary>
    public static void Y(string algorithmName) {
      throw new EngineException(501, algorithmName + " is not supported in FIPS compliant mode.");
    }

    internal static string HexEncode(byte[] data, int offset, int count) {
      StringBuilder sb = new StringBuilder(count * 2);
      for (int i = offset; i < offset + count; i++) sb.Append(data[i].ToString("X2"));
      return sb.ToString();
    }

    internal static byte[] HexDecode(string hex) {
      hex = hex.Trim();
      byte[] r = new byte[hex.Length / 2];
      for (int i = 0; i < r.Length; i++) r[i] = Convert.ToByte(hex.Substring(2 * i, 2), 16);
      return r;
    }
  }

  /// <summary>Array copy helper (written from its callers).</summary>
  internal static class ArrayHelper {
    public static void H(byte[] source, int sourceIndex, byte[] target, int targetIndex, int count) {
      Array.Copy(source, sourceIndex, target, targetIndex, count);
    }
  }

  /// <summary>Byte array helpers (written from its callers).</summary>
  internal static class ByteArrayHelper {
    /// <summary>Decodes text bytes in the given radix (8: hex digits).</summary>
    public static byte[] f(int mode, byte[] text) {
      return Base64Codec.HexDecode(Encoding.ASCII.GetString(text));
    }
    public static byte[] nL(string text) { return Encoding.ASCII.GetBytes(text); }
    public static byte[] nw(string text) { return Encoding.UTF8.GetBytes(text ?? ""); }
    public static byte[] ToUtf8Bytes(string text) { return nw(text); }
    public static string nf(byte[] data) { return Encoding.UTF8.GetString(data); }
    public static string ToText(byte[] data) { return nf(data); }
    /// <summary>Base64 of the data as bytes, with or without line breaks.</summary>
    public static byte[] S(byte[] data, bool lineBreaks) { return Encoding.ASCII.GetBytes(Convert.ToBase64String(data, lineBreaks ? Base64FormattingOptions.InsertLineBreaks : Base64FormattingOptions.None)); }
    public static byte[] Base64Encode(byte[] data, bool lineBreaks) { return S(data, lineBreaks); }
    /// <summary>The bytes of base64 text (whitespace ignored).</summary>
    public static byte[] Q(string text) { return Convert.FromBase64String(System.Text.RegularExpressions.Regex.Replace(text ?? "", "\\s", "")); }
    public static byte[] Copy(byte[] value, int offset, int length) { return p(value, offset, length); }
    public static byte[] CopyRange(byte[] value, int offset, int length) { return p(value, offset, length); }
    public static byte[] SubArray(byte[] value, int offset, int length) { return p(value, offset, length); }
    public static byte[] Slice(byte[] value, int offset, int length) { return p(value, offset, length); }
    public static byte[] CopyBytes(byte[] value, int offset, int length) { return p(value, offset, length); }
    public static byte[] EncodeBytes(byte[] value, int offset, int length) { return p(value, offset, length); }
    public static byte[] p(byte[] value, int offset, int length) {
      byte[] r = new byte[length];
      Array.Copy(value, offset, r, 0, length);
      return r;
    }
  }

  /// <summary>Password based key and IV derivation (PBKDF1 as the framework's PasswordDeriveBytes does it).</summary>
  internal sealed class Pbkdf1KeyDeriver {
    private byte[] salt = new byte[0];
    private string hashName = "MD5";
    private string password = "";
    public void d(byte[] value) { salt = value; }
    public void S(string value) { hashName = value; }
    public void k(string value) { password = value; }
    public void Y(int iterations, byte[] key, byte[] iv) {
      using (var pdb = new System.Security.Cryptography.PasswordDeriveBytes(password, salt, hashName, iterations)) {
        Array.Copy(pdb.GetBytes(key.Length), key, key.Length);
        Array.Copy(pdb.GetBytes(iv.Length), iv, iv.Length);
      }
    }
  }
}

namespace XmlEncryption {
  /// <summary>Symmetric cipher helpers of the counter-mode cipher (written from its callers).</summary>
  internal static class CryptoHelper {
    /// <summary>The framework's cipher of a name ("aes", "3des", "des", "rc2", "rijndael").</summary>
    public static System.Security.Cryptography.SymmetricAlgorithm c(string name) { return CipherEngine2.Create(name); }
    public static void k(System.Security.Cryptography.SymmetricAlgorithm cipher, System.Security.Cryptography.CipherMode mode) { cipher.Mode = mode; }
  }
}

namespace XmlEncryption {
  /// <summary>Base of the checksums (written from its callers: Adler32 adds all it has).</summary>
  internal abstract class ChecksumBase {}
}
