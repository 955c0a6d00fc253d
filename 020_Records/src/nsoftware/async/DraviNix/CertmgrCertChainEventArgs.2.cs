using System;
using nsoftware.async.DraviNix;
using ralvanex;

namespace nsoftware.async.DraviNix {
  /// <summary>
  /// Carries one certificate from a chain to a handler. Fields are internal, so only this assembly
  /// fills them; handlers see read-only values, null or zero until set.
  /// </summary>
  public class CertmgrCertChainEventArgs : EventArgs {
    internal string Charset = null;
    // The encoded certificate.
    internal byte[] _CertEncodedB = null;
    public byte[] CertEncodedB { get {return _CertEncodedB;} }
    /// <summary>
    /// Decoded on every read using Charset, so it reflects whatever Charset holds at read time.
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

    // The trust status of the certificate.
    internal int _TrustStatus = 0;
    public int TrustStatus {get{return _TrustStatus;}}

    // The lower-level trust status of the certificate.
    internal int _TrustInfo = 0;
    public int TrustInfo {get{return _TrustInfo;}}


  }

}
