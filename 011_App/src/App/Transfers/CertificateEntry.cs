using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography.X509Certificates;

namespace App.Transfers
{
  /// <summary>
  /// A certificate or key chosen in the picker. Type: 0 user store, 1 system store, 2 PFX file,
  /// 6 PEM key file, 8 certificate file, 9 certificate data, 10 SSH public key data, 13 SSH public
  /// key file, 14 PPK file, 99 key file of any of the formats PFX/PEM/PPK (resolved on load).
  /// </summary>
  class CertificateEntry
  {
    private int type;
    private byte[] store;
    private string password;
    private string subject;
    private byte[] encoded = new byte[0];
    private string keyText = "";
    private X509Certificate2 certificate;

    /// <summary>A certificate of a store or PFX file, given by its encoding.</summary>
    public CertificateEntry(int storeType, byte[] store, string password, byte[] encoded)
    {
      type = storeType;
      this.store = store;
      this.password = password;
      this.encoded = encoded;
      certificate = new X509Certificate2(encoded);
    }

    /// <summary>Certificate data (PEM or DER).</summary>
    public CertificateEntry(byte[] data)
    {
      type = 9;
      store = data;
      password = "";
      certificate = new X509Certificate2(data);
    }

    /// <summary>A certificate file: the path is the store, the data its PEM text.</summary>
    public CertificateEntry(string file)
    {
      type = 8;
      store = ByteSegmentHelper.StringToUtf8(file);
      password = "";
      certificate = new X509Certificate2(File.ReadAllBytes(file));
      encoded = ByteSegmentHelper.StringToUtf8("-----BEGIN CERTIFICATE-----\r\n" + Convert.ToBase64String(certificate.RawData, Base64FormattingOptions.InsertLineBreaks) + "\r\n-----END CERTIFICATE-----");
    }

    /// <summary>SSH public key data (type 10).</summary>
    public CertificateEntry(int type, byte[] data, string password, string subject)
    {
      this.type = type;
      store = data;
      this.password = password;
      this.subject = subject;
      encoded = data;
    }

    /// <summary>A key file (PEM, PPK, SSH public key, or 99 for any key file).</summary>
    public CertificateEntry(int type, string file, string password, string subject)
    {
      this.type = type;
      store = ByteSegmentHelper.StringToUtf8(file);
      this.password = password;
      this.subject = subject;
      string text = File.ReadAllText(file);
      if (type == 99)
        this.type = text.StartsWith("PuTTY-User-Key-File") ? 14 : text.Contains("-----BEGIN") ? 6 : 2;
      if (this.type == 2)
        certificate = new X509Certificate2(file, password);
      else if (this.type == 6)
      {
        // The first PEM block is the key; any further blocks follow as the second part.
        int end = text.IndexOf("-----END");
        int close = end < 0 ? -1 : text.IndexOf("-----", end + 8);
        end = close < 0 ? text.Length : close + 5;
        keyText = text.Substring(0, end).Trim();
        encoded = ByteSegmentHelper.StringToUtf8(text.Substring(end).Trim());
      }
      else if (this.type == 14)
        keyText = text.Trim();
      else
        encoded = ByteSegmentHelper.StringToUtf8(text.Trim());
    }

    internal static string FormatDate(DateTime date)
    {
      return date.ToString("dd-MMM-yyyy HH:mm:ss", CultureInfo.InvariantCulture);
    }

    public int GetStoreType() { return type; }
    public byte[] GetStore() { return store; }
    public string GetStorePassword() { return password; }
    public byte[] GetEncoded() { return encoded; }
    public string GetKeyText() { return keyText; }
    public string GetSubject() { return certificate == null ? "" : certificate.GetNameInfo(X509NameType.SimpleName, false); }
    public string GetIssuer() { return certificate == null ? "" : certificate.GetNameInfo(X509NameType.SimpleName, true); }
    public string GetExpirationDate() { return certificate == null ? "" : FormatDate(certificate.NotAfter); }
    public string GetThumbprint() { return certificate == null ? "" : certificate.Thumbprint; }
    /// <summary>The X.509 certificate (with its private key when loaded from a store or PFX).</summary>
    public X509Certificate2 X509() { return certificate; }
  }
}
