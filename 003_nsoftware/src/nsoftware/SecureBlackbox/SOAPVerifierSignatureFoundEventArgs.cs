/*
 * Holds details of one found signature for a handler: read-only values that identify the signer's
 * certificate, and two flags the handler may set. Fields are internal, so only code in the same
 * assembly fills them.
 */
using System;

namespace nsoftware.SecureBlackbox {
public class SOAPVerifierSignatureFoundEventArgs : EventArgs {
  /// <summary>
  /// Charset has no public property, so handlers never see it.
  /// </summary>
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

  internal bool _CertFound;
  public bool CertFound { get { return _CertFound; } }

  /// <summary>
  /// ValidateSignature and ValidateChain are the only members with setters.
  /// </summary>
  internal bool _ValidateSignature;
  public bool ValidateSignature { get { return _ValidateSignature; } set { _ValidateSignature = value; } }

  internal bool _ValidateChain;
  public bool ValidateChain { get { return _ValidateChain; } set { _ValidateChain = value; } }

  public SOAPVerifierSignatureFoundEventArgs() {
  }
}

}
