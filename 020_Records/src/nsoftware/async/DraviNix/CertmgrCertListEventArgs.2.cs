using System;
using nsoftware.async.DraviNix;
using ralvanex;

namespace nsoftware.async.DraviNix {
  /// <summary>
  /// Carries one listed certificate to a handler; properties are read-only views of internally set
  /// fields.
  /// </summary>
  public class CertmgrCertListEventArgs : EventArgs {
    internal string Charset = null;
    // The encoded certificate.
    internal byte[] _CertEncodedB = null;
    public byte[] CertEncodedB { get {return _CertEncodedB;} }
    /// <summary>
    /// Computed from the raw bytes with Charset on each access rather than stored, so the byte form
    /// is the source of truth.
    /// </summary>
    public string CertEncoded {get{return sE.h(CertEncodedB, Charset);}}

    // The certificate subject.
    internal string _CertSubject = null;
    public string CertSubject {get{return _CertSubject;}}

    // The certificate issuer.
    internal string _CertIssuer = null;
    public string CertIssuer {get{return _CertIssuer;}}

    // The certificate serial number.
    internal string _CertSerialNumber = null;
    public string CertSerialNumber {get{return _CertSerialNumber;}}

    // If true, the certificate store also contains a private key for the certificate.
    internal bool _HasPrivateKey = false;
    public bool HasPrivateKey {get{return _HasPrivateKey;}}

  }

}
