using System;
using System.Collections.Generic;
using System.IO;
using System.Numerics;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace XmlEncryption {
  /// <summary>Holder of a decoded key: H is the key type (1 = RSA), K its parameters (written from its callers).</summary>
  internal sealed class KeyContainer {
    public int H;
    public RSAParameters K;
  }

  /// <summary>Base of the engine value objects that can be cloned (written from its callers).</summary>
  internal class MimeEntityBase {
    public virtual object Clone() { return MemberwiseClone(); }
  }

  /// <summary>A certificate or key reference: store type, store (path, blob or key text), password and subject (written from its callers).</summary>
  internal sealed class CertificateHandle {
    public int StoreType;
    public string Store;
    public string Password;
    public string Subject;

    public CertificateHandle() : this(0, "", "", "") {}
    public CertificateHandle(int storeType, string store, string password, string subject) {
      StoreType = storeType; Store = store; Password = password; Subject = subject;
    }

    /// <summary>Store type 17: the store is XML key data (an X509Data element or a key value such as RSAKeyValue).</summary>
    public const int XmlBlob = 17;
    public void o(byte[] store) { Store = System.Text.Encoding.UTF8.GetString(store); }
    public void Y(int storeType) { StoreType = storeType; }
    public void m(string subject) { Subject = subject; }

    /// <summary>The XML key data of the certificate: an X509Data element with the certificate (no private key).</summary>
    public byte[] a(bool includePrivate) {
      if (StoreType == XmlBlob) return System.Text.Encoding.UTF8.GetBytes(Store);
      return System.Text.Encoding.UTF8.GetBytes("<X509Data><X509Certificate>" + Convert.ToBase64String(Open().RawData) + "</X509Certificate></X509Data>");
    }

    /// <summary>The certificate in the store (a file path, a base64 blob, or the X509Certificate of XML key data).</summary>
    public X509Certificate2 Open() {
      if (StoreType == XmlBlob) {
        System.Text.RegularExpressions.Match match = System.Text.RegularExpressions.Regex.Match(Store, "<(?:\\w+:)?X509Certificate>([^<]*)<");
        if (!match.Success) throw new CryptographicException("The key data holds no certificate.");
        return new X509Certificate2(Convert.FromBase64String(match.Groups[1].Value.Trim()));
      }
      if (File.Exists(Store)) return new X509Certificate2(Store, Password, X509KeyStorageFlags.Exportable);
      return new X509Certificate2(Convert.FromBase64String(Store), Password, X509KeyStorageFlags.Exportable);
    }

    /// <summary>The platform (CNG) handle of the certificate's private key.</summary>
    public nint ws() {
      RSACng key = Open().GetRSAPrivateKey() as RSACng;
      if (key == null) throw new CryptographicException("The certificate has no platform key.");
      Microsoft.Win32.SafeHandles.SafeNCryptKeyHandle handle = key.Key.Handle;
      lock (OpenHandles) OpenHandles[handle.DangerousGetHandle()] = handle;
      return handle.DangerousGetHandle();
    }

    private static readonly System.Collections.Generic.Dictionary<nint, Microsoft.Win32.SafeHandles.SafeNCryptKeyHandle> OpenHandles =
      new System.Collections.Generic.Dictionary<nint, Microsoft.Win32.SafeHandles.SafeNCryptKeyHandle>();

    /// <summary>The safe handle behind a value ws() gave.</summary>
    public static Microsoft.Win32.SafeHandles.SafeNCryptKeyHandle KeyHandle(nint value) {
      lock (OpenHandles) return OpenHandles[value];
    }
  }

  /// <summary>Fixes RSA parameters up for the framework: no leading zeros on the public part, fixed lengths on the private part.</summary>
  internal static class CryptoUtil {
    public static void VQ(ref RSAParameters p) {
      p.Modulus = Trim(p.Modulus);
      p.Exponent = Trim(p.Exponent);
      if (p.Modulus == null) return;
      int n = p.Modulus.Length, h = (n + 1) / 2;
      p.D = Pad(p.D, n);
      p.P = Pad(p.P, h); p.Q = Pad(p.Q, h);
      p.DP = Pad(p.DP, h); p.DQ = Pad(p.DQ, h); p.InverseQ = Pad(p.InverseQ, h);
    }

    private static byte[] Trim(byte[] v) {
      if (v == null) return null;
      int i = 0;
      while (i < v.Length - 1 && v[i] == 0) i++;
      byte[] r = new byte[v.Length - i];
      Array.Copy(v, i, r, 0, r.Length);
      return r;
    }

    private static byte[] Pad(byte[] v, int length) {
      if (v == null) return null;
      v = Trim(v);
      if (v.Length >= length) return v;
      byte[] r = new byte[length];
      Array.Copy(v, 0, r, length - v.Length, v.Length);
      return r;
    }
  }

  /// <summary>RSA key encodings: XML, PKCS#1 and PKCS#8 PEM, and keys of certificates (written from its callers).</summary>
  internal static class CryptoKeyHelper {
    private static readonly byte[] RsaAlgorithmId = { 0x30, 0x0D, 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01, 0x05, 0x00 };

    /// <summary>
    /// The RSA parameters of a certificate: with its private key, or only the public ones when
    /// <paramref name="publicOnly"/> (the signer's side). XML key data may hold an RSAKeyValue instead.
    /// </summary>
    public static object d(CertificateHandle certificate, bool publicOnly) {
      if (certificate.StoreType == CertificateHandle.XmlBlob && certificate.Store.IndexOf("X509Certificate", StringComparison.Ordinal) < 0) {
        using (var provider = new RSACryptoServiceProvider()) {
          provider.PersistKeyInCsp = false;
          provider.FromXmlString(System.Text.RegularExpressions.Regex.Replace(certificate.Store, "(</?)\\w+:", "$1"));
          return provider.ExportParameters(false);
        }
      }
      X509Certificate2 cert = certificate.Open();
      RSA key = publicOnly ? cert.GetRSAPublicKey() : cert.GetRSAPrivateKey();
      if (key == null) throw new CryptographicException("The certificate has no RSA key.");
      return key.ExportParameters(!publicOnly);
    }

    /// <summary>The RSA parameters of a key given as text (XML or PEM).</summary>
    public static object c(CertificateHandle certificate) {
      if (Base64Codec.l(certificate.Store)) {
        using (var provider = new RSACryptoServiceProvider()) {
          provider.PersistKeyInCsp = false;
          provider.FromXmlString(certificate.Store);
          bool hasPrivate = certificate.Store.IndexOf("<D>", StringComparison.OrdinalIgnoreCase) >= 0;
          return provider.ExportParameters(hasPrivate);
        }
      }
      KeyContainer container = new KeyContainer();
      xQ(container, certificate.Store);
      return container.K;
    }

    /// <summary>The XML form of RSA parameters.</summary>
    public static string c(RSAParameters parameters, bool includePrivate) {
      StringBuilder sb = new StringBuilder("<RSAKeyValue>");
      Element(sb, "Modulus", parameters.Modulus);
      Element(sb, "Exponent", parameters.Exponent);
      if (includePrivate) {
        Element(sb, "P", parameters.P); Element(sb, "Q", parameters.Q);
        Element(sb, "DP", parameters.DP); Element(sb, "DQ", parameters.DQ);
        Element(sb, "InverseQ", parameters.InverseQ); Element(sb, "D", parameters.D);
      }
      return sb.Append("</RSAKeyValue>").ToString();
    }

    private static void Element(StringBuilder sb, string name, byte[] value) {
      if (value != null) sb.Append('<').Append(name).Append('>').Append(Convert.ToBase64String(value)).Append("</").Append(name).Append('>');
    }

    /// <summary>PEM of a key in PKCS#1 or PKCS#8 (private) / SubjectPublicKeyInfo (public) form.</summary>
    public static string rc(KeyContainer container, string format) {
      RSAParameters p = container.K;
      bool isPrivate = p.D != null;
      byte[] der;
      string label;
      if (isPrivate) {
        der = Seq(Int(new byte[] { 0 }), Int(p.Modulus), Int(p.Exponent), Int(p.D), Int(p.P), Int(p.Q), Int(p.DP), Int(p.DQ), Int(p.InverseQ));
        if (format == "PKCS1") label = "RSA PRIVATE KEY";
        else { der = Seq(Int(new byte[] { 0 }), RsaAlgorithmId, Tlv(0x04, der)); label = "PRIVATE KEY"; }
      } else {
        der = Seq(Int(p.Modulus), Int(p.Exponent));
        if (format == "PKCS1") label = "RSA PUBLIC KEY";
        else { der = Seq(RsaAlgorithmId, BitString(der)); label = "PUBLIC KEY"; }
      }
      string b64 = Convert.ToBase64String(der, Base64FormattingOptions.InsertLineBreaks);
      return "-----BEGIN " + label + "-----\r\n" + b64 + "\r\n-----END " + label + "-----\r\n";
    }

    /// <summary>Reads a PEM RSA key (PKCS#1, PKCS#8 or SubjectPublicKeyInfo) into the container.</summary>
    public static void xQ(KeyContainer container, string pem) {
      int begin = pem.IndexOf("-----BEGIN ", StringComparison.Ordinal);
      if (begin < 0) { container.H = 0; return; }
      int labelEnd = pem.IndexOf("-----", begin + 11, StringComparison.Ordinal);
      string label = pem.Substring(begin + 11, labelEnd - begin - 11);
      int end = pem.IndexOf("-----END", labelEnd, StringComparison.Ordinal);
      byte[] der = Convert.FromBase64String(pem.Substring(labelEnd + 5, end - labelEnd - 5).Trim());
      List<byte[]> items = Items(Content(der, 0));
      RSAParameters p = new RSAParameters();
      if (label == "PRIVATE KEY") items = Items(Content(items[2], 0));
      else if (label == "PUBLIC KEY") {
        byte[] bits = items[1];
        byte[] inner = new byte[bits.Length - 1];
        Array.Copy(bits, 1, inner, 0, inner.Length);
        items = Items(Content(inner, 0));
      }
      if (items.Count >= 9) {
        p.Modulus = items[1]; p.Exponent = items[2]; p.D = items[3]; p.P = items[4]; p.Q = items[5];
        p.DP = items[6]; p.DQ = items[7]; p.InverseQ = items[8];
      } else if (items.Count >= 2) {
        p.Modulus = items[0]; p.Exponent = items[1];
      } else { container.H = 0; return; }
      CryptoUtil.VQ(ref p);
      container.K = p;
      container.H = 1;
    }

    // ---- minimal DER ----

    internal static byte[] Tlv(byte tag, byte[] content) {
      MemoryStream ms = new MemoryStream();
      ms.WriteByte(tag);
      int n = content.Length;
      if (n < 0x80) ms.WriteByte((byte)n);
      else {
        byte[] len = new BigInteger(n).ToByteArray();
        int size = len[len.Length - 1] == 0 ? len.Length - 1 : len.Length;
        ms.WriteByte((byte)(0x80 | size));
        for (int i = size - 1; i >= 0; i--) ms.WriteByte(len[i]);
      }
      ms.Write(content, 0, n);
      return ms.ToArray();
    }

    internal static byte[] Int(byte[] unsignedBigEndian) {
      int i = 0;
      while (i < unsignedBigEndian.Length - 1 && unsignedBigEndian[i] == 0) i++;
      bool pad = (unsignedBigEndian[i] & 0x80) != 0;
      byte[] v = new byte[unsignedBigEndian.Length - i + (pad ? 1 : 0)];
      Array.Copy(unsignedBigEndian, i, v, pad ? 1 : 0, unsignedBigEndian.Length - i);
      return Tlv(0x02, v);
    }

    internal static byte[] BitString(byte[] content) {
      byte[] v = new byte[content.Length + 1];
      Array.Copy(content, 0, v, 1, content.Length);
      return Tlv(0x03, v);
    }

    internal static byte[] Seq(params byte[][] parts) {
      MemoryStream ms = new MemoryStream();
      foreach (byte[] part in parts) ms.Write(part, 0, part.Length);
      return Tlv(0x30, ms.ToArray());
    }

    /// <summary>Content of the element at offset.</summary>
    internal static byte[] Content(byte[] der, int offset) {
      int pos = offset + 1, len = der[pos++];
      if (len >= 0x80) {
        int size = len & 0x7F; len = 0;
        for (int i = 0; i < size; i++) len = (len << 8) | der[pos++];
      }
      byte[] r = new byte[len];
      Array.Copy(der, pos, r, 0, len);
      return r;
    }

    private static int Next(byte[] der, int offset) {
      int pos = offset + 1, len = der[pos++];
      if (len >= 0x80) {
        int size = len & 0x7F; len = 0;
        for (int i = 0; i < size; i++) len = (len << 8) | der[pos++];
      }
      return pos + len;
    }

    /// <summary>Contents of the elements of a sequence's content (integers without sign padding).</summary>
    internal static List<byte[]> Items(byte[] content) {
      List<byte[]> r = new List<byte[]>();
      for (int pos = 0; pos < content.Length; pos = Next(content, pos)) {
        byte[] v = Content(content, pos);
        if (content[pos] == 0x02 && v.Length > 1 && v[0] == 0) { byte[] t = new byte[v.Length - 1]; Array.Copy(v, 1, t, 0, t.Length); v = t; }
        r.Add(v);
      }
      return r;
    }
  }
}
