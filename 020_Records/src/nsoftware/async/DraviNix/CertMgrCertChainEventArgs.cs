/*
 * Carries one certificate of a chain to an event handler. The internal fields are filled by the
 * code raising the event, and each public property only reads its field. CertEncoded is not
 * stored; it is computed on each read by passing CertEncodedB and Charset to EncodingHelper.oy.
 */
using System;

namespace nsoftware.@async.DraviNix {
  /* <summary>
  Information about certificates in CertificateChain.
  </summary>
  */
  public class CertMgrCertChainEventArgs : EventArgs {
    internal string Charset = null;
    internal byte[] _CertEncodedB = null;  public byte[] CertEncodedB { get { return _CertEncodedB; } }
    public string CertEncoded { get { return Records.EncodingHelper.oy(CertEncodedB, Charset); } }
    internal string _CertSubject = null;  public string CertSubject { get { return _CertSubject; } }
    internal string _CertIssuer = null;  public string CertIssuer { get { return _CertIssuer; } }
    internal string _CertSerialNumber = null;  public string CertSerialNumber { get { return _CertSerialNumber; } }
    internal int _TrustStatus = 0;  public int TrustStatus { get { return _TrustStatus; } }
    internal int _TrustInfo = 0;  public int TrustInfo { get { return _TrustInfo; } }
    public CertMgrCertChainEventArgs() : base() { }
  }

}
