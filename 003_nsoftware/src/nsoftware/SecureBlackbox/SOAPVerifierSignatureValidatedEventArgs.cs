/*
 * Reports the result of validating one signature: certificate identifiers and an integer
 * ValidationResult, all read-only, plus a Cancel flag the handler may set.
 */
using System;

namespace nsoftware.SecureBlackbox {
public class SOAPVerifierSignatureValidatedEventArgs : EventArgs {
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

  internal int _ValidationResult;
  public int ValidationResult { get { return _ValidationResult; } }

  /// <summary>
  /// Cancel is the only member with a setter, so it is the one value a handler can write back.
  /// </summary>
  internal bool _Cancel;
  public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }

  public SOAPVerifierSignatureValidatedEventArgs() {
  }
}

}
