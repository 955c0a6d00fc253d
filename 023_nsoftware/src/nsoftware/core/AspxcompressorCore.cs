using System;
using System.ComponentModel;
using System.IO;
using System.IO.Compression;

namespace nsoftware.core.j2cs {
  /// <summary>Text as the core layer passes it; bytes map one to one to chars (Latin-1).</summary>
  internal class ipz60c {
    private readonly string text;

    private ipz60c(string text) { this.text = text ?? ""; }

    public ipz60c(byte[] data, int offset, int count) : this(System.Text.Encoding.GetEncoding(28591).GetString(data, offset, count)) {}

    public static ipz60c a(string text) { return text == null ? null : new ipz60c(text); }

    public static string a(ipz60c value) { return value == null ? null : value.text; }

    public static ipz60c a(ipz60c first, ipz60c second) { return new ipz60c(first.text + second.text); }

    public byte[] e() { return System.Text.Encoding.GetEncoding(28591).GetBytes(text); }

    public override string ToString() { return text; }
  }

  /// <summary>Times of the core layer: milliseconds since 1970 (UTC) against DateTime ticks.</summary>
  internal static class ipz60a {
    private const long Epoch = 621355968000000000L;

    public static long a(long millis) { return millis * 10000L + Epoch; }

    public static long b(long ticks) { return (ticks - Epoch) / 10000L; }
  }

  internal static class ipz60g {
    public static void a(byte[] source, int sourceOffset, byte[] target, int targetOffset, int count) {
      Array.Copy(source, sourceOffset, target, targetOffset, count);
    }
  }

  /// <summary>Output stream of the core layer: write, flush (f) and close (d).</summary>
  internal abstract class ipz60m {
    public abstract void b(byte[] buffer, int offset, int count);

    public void b(int value) { b(new byte[] { (byte) value }, 0, 1); }

    public abstract void f();

    public abstract void d();
  }
}

namespace nsoftware.core {
  using nsoftware.core.j2cs;

  /// <summary>Error of the core engines: a code and a description.</summary>
  internal class CoreException : Exception {
    private readonly int code;

    public CoreException(int code, string message) : base(message) { this.code = code; }

    public int Code { get { return code; } }
  }

  internal class ipz60bf : CoreException {
    public ipz60bf(int code, string message) : base(code, message) {}
  }

  /// <summary>Base of the core engines: the container the component lives in and its Config.</summary>
  internal class ipz60i : IDisposable {
    private object container;

    public ipz60i(object container) { this.container = container; }

    /// <summary>Config: "name=value" sets, "name" reads. The engine has no settings of its own.</summary>
    public ipz60c Config(ipz60c setting) {
      string text = ipz60c.a(setting) ?? "";
      if (text.Length == 0) return ipz60c.a("");
      int eq = text.IndexOf('=');
      throw new ipz60bf(124, "Unknown configuration setting: " + (eq < 0 ? text : text.Substring(0, eq)));
    }

    public virtual void Dispose() { container = null; }
  }

  /// <summary>
  /// Compresses what is written to a response: zlib (dk, the HTTP "deflate" coding) or gzip (dm).
  /// </summary>
  internal class ipz60as {
    internal static readonly int dk = 1;
    internal static readonly int dm = 2;
    private bool closeTarget;
    private int format = dk;

    public ipz60as(object owner, object container) {}

    /// <summary>Whether closing the compressed stream closes the stream it writes to.</summary>
    public void a(bool value) { closeTarget = value; }

    public void b(int value) { format = value; }

    public Stream a(Stream target) { return new j2cs.ipz60j(new Writer(target, format == dm, closeTarget)); }

    private sealed class Writer : ipz60m {
      private readonly Stream target;
      private Stream compressor;
      private readonly bool gzip, closeTarget;
      private uint a1 = 1, a2;

      public Writer(Stream target, bool gzip, bool closeTarget) {
        this.target = target;
        this.gzip = gzip;
        this.closeTarget = closeTarget;
      }

      /// <summary>The compressor starts with the first byte, when the response is being filtered.</summary>
      private Stream Compressor() {
        if (compressor == null) {
          if (gzip) {
            compressor = new GZipStream(target, CompressionLevel.Optimal, true);
          } else {
            target.Write(new byte[] { 0x78, 0x9C }, 0, 2);
            compressor = new DeflateStream(target, CompressionLevel.Optimal, true);
          }
        }
        return compressor;
      }

      public override void b(byte[] buffer, int offset, int count) {
        if (!gzip) {
          for (int i = 0; i < count; i++) {
            a1 = (a1 + buffer[offset + i]) % 65521;
            a2 = (a2 + a1) % 65521;
          }
        }
        Compressor().Write(buffer, offset, count);
      }

      public override void f() {
        Compressor().Flush();
        target.Flush();
      }

      /// <summary>Ends the compressed data (with the Adler-32 of zlib) and closes the target when asked.</summary>
      public override void d() {
        Compressor().Dispose();
        if (!gzip) {
          uint adler = (a2 << 16) | a1;
          target.Write(new byte[] { (byte) (adler >> 24), (byte) (adler >> 16), (byte) (adler >> 8), (byte) adler }, 0, 4);
        }
        if (closeTarget) target.Close();
        else target.Flush();
      }
    }
  }

  /// <summary>A licence of the core components.</summary>
  internal class ipz60f : License {
    private readonly byte[] key;

    public ipz60f(byte[] key) { this.key = key; }

    public override string LicenseKey { get { return key == null ? null : System.Text.Encoding.GetEncoding(28591).GetString(key); } }

    public override void Dispose() {}
  }

  internal static class ipz60a3 {
    /// <summary>The bytes of a licence string, up to its terminating zero.</summary>
    public static byte[] b(ipz60c text) {
      byte[] data = text.e();
      int end = Array.IndexOf(data, (byte) 0);
      return end < 0 ? data : ArrayPart(data, end);
    }

    private static byte[] ArrayPart(byte[] data, int count) {
      byte[] part = new byte[count];
      Array.Copy(data, part, count);
      return part;
    }
  }

  /// <summary>
  /// Licence checks of the core components. No key is known here and none is accepted: every
  /// check refuses, as a component does on a bad key.
  /// </summary>
  internal static class ipz60am {
    private const int NoKey = 1;

    /// <summary>Checks a runtime key given to the component.</summary>
    public static void a(int product, Type type, string key) {
      throw new LicenseException(type, null, "The runtime license key is not valid.");
    }

    /// <summary>Looks up the installed key.</summary>
    public static string a(int product, Type type, ref int status) {
      status = NoKey;
      throw new LicenseException(type, null, a(status));
    }

    /// <summary>Checks the licence a provider found.</summary>
    public static void a(int product, Type type, ipz60f license) {
      throw new LicenseException(type, null, a(NoKey));
    }

    /// <summary>Licence text for the About box; status tells why there is none.</summary>
    public static string a(int product, Type type, ref int status, ref string oem, bool designTime) {
      status = NoKey;
      return null;
    }

    public static string a(int status) {
      return status == 0 ? "" : "No valid license was found.";
    }
  }
}

namespace nsoftware.core {
  /// <summary>
  /// The other half of ipz60af, the licence-key codec (regrouping key bits, the keyed block pass
  /// over a key, decoding a key), is absent. Like the other licence checks it refuses.
  /// </summary>
  internal partial class ipz60af {
    internal static void e(byte[] data, int bits) { throw Refused(); }

    internal static byte[] c(byte[] data, byte[] extra, byte[] key) { throw Refused(); }

    internal static byte[] a(byte[] license, int length) { throw Refused(); }

    private static LicenseException Refused() {
      return new LicenseException(typeof(ipz60af), null, "No license key codec is available.");
    }
  }

  /// <summary>Images embedded in this assembly, found by the end of their resource name.</summary>
  internal static class AccessProperties {
    public static object GetEmbeddedResource(string name) {
      System.Reflection.Assembly assembly = typeof(AccessProperties).Assembly;
      foreach (string resource in assembly.GetManifestResourceNames()) {
        if (resource.EndsWith(name, StringComparison.OrdinalIgnoreCase)) {
          return System.Drawing.Image.FromStream(assembly.GetManifestResourceStream(resource));
        }
      }
      return null;
    }
  }
}
