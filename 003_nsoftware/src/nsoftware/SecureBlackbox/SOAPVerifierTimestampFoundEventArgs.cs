/*
 * Describes one found timestamp and its signing certificate with read-only values. It also offers
 * ValidateTimestamp and ValidateChain, two flags a handler may set.
 */
using System;

namespace nsoftware.SecureBlackbox {
public class SOAPVerifierTimestampFoundEventArgs : EventArgs {
  internal string Charset;

  internal int _Index;
  public int Index { get { return _Index; } }

  internal string _EntityLabel;
  public string EntityLabel { get { return _EntityLabel; } }

  internal string _IssuerRDN;
  public string IssuerRDN { get { return _IssuerRDN; } }

  internal byte[] _SerialNumber;
  public byte[] SerialNumber { get { return _SerialNumber; } }

  internal byte[] _SubjectKeyID;
  public byte[] SubjectKeyID { get { return _SubjectKeyID; } }

  /// <summary>
  /// CertFound has only a getter, unlike the two flags below, so a handler cannot change it.
  /// </summary>
  internal bool _CertFound;
  public bool CertFound { get { return _CertFound; } }

  internal bool _ValidateTimestamp;
  public bool ValidateTimestamp { get { return _ValidateTimestamp; } set { _ValidateTimestamp = value; } }

  internal bool _ValidateChain;
  public bool ValidateChain { get { return _ValidateChain; } set { _ValidateChain = value; } }

  public SOAPVerifierTimestampFoundEventArgs() {
  }
}

}
