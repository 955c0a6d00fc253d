using System;

namespace nsoftware.IPWorks {
	/// <summary>
	/// The information for a certificate.
	/// </summary>
	public class CertmgrCertListEventArgs : EventArgs {
    /// <summary>
    /// Charset is only consulted by CertEncoded; the other string fields are stored already
    /// decoded.
    /// </summary>
    internal string Charset = null;

    /// <summary>
    /// Null until the component fills it; CertEncoded is then computed from null as well.
    /// </summary>
    internal byte[] _CertEncodedB = null;
    /// <summary>
    /// The string representation of the certificate.
    /// </summary>
    public byte[] CertEncodedB { get {
      return _CertEncodedB;
    } }

    /// <summary>
    /// The string representation of the certificate.
    /// </summary>
    public string CertEncoded { get {
      // Decoded from the raw bytes on every read using Charset, so the text always tracks
      // CertEncodedB; nothing is cached between reads.
      return norviNor.Vhs.P(CertEncodedB, Charset);
    } }

    internal string _CertSubject = null;
    /// <summary>
    /// The subject of the certificate.
    /// </summary>
    public string CertSubject { get {
      return _CertSubject;
    } }

    internal string _CertIssuer = null;
    /// <summary>
    /// The issuer of the certificate.
    /// </summary>
    public string CertIssuer { get {
      return _CertIssuer;
    } }

    internal string _CertSerialNumber = null;
    /// <summary>
    /// A string representation of the serial number of the certificate.
    /// </summary>
    public string CertSerialNumber { get {
      return _CertSerialNumber;
    } }

    /// <summary>
    /// Defaults to false, so an instance never populated reports no private key.
    /// </summary>
    internal bool _HasPrivateKey = false;
    /// <summary>
    /// True if the certificate contains a private key; otherwise false.
    /// </summary>
    public bool HasPrivateKey { get {
      return _HasPrivateKey;
    } }

  }
}
