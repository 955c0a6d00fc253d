/*
 * Reports one validated timestamp: certificate identifiers, a Time string and three integer result
 * values, all read-only, with a Cancel flag a handler may set. Fields are internal, so only code
 * in the same assembly fills them.
 */
using System;

namespace nsoftware.SecureBlackbox {
public class SOAPVerifierTimestampValidatedEventArgs : EventArgs {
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

  internal string _Time;
  public string Time { get { return _Time; } }

  /// <summary>
  /// The three result values are kept as plain ints, and nothing in this class maps them to
  /// meanings.
  /// </summary>
  internal int _ValidationResult;
  public int ValidationResult { get { return _ValidationResult; } }

  internal int _ChainValidationResult;
  public int ChainValidationResult { get { return _ChainValidationResult; } }

  internal int _ChainValidationDetails;
  public int ChainValidationDetails { get { return _ChainValidationDetails; } }

  /// <summary>
  /// Cancel is the only member with a setter.
  /// </summary>
  internal bool _Cancel;
  public bool Cancel { get { return _Cancel; } set { _Cancel = value; } }

  public SOAPVerifierTimestampValidatedEventArgs() {
  }
}

}
