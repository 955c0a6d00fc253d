/*
 * Reports a validated signature: index, label, issuer RDN, serial number, subject key ID and
 * validation result are read-only, and Cancel is the one property a handler can set.
 */
namespace nsoftware.SecureBlackbox
{
using System;

public class JAdESSignerSignatureValidatedEventArgs: EventArgs
{
  internal string Charset;
  
  internal int _Index;
  internal String _EntityLabel; // readonly
  internal String _IssuerRDN; // readonly
  /// <summary>
  /// Both byte-array getters return these fields directly, so callers share the arrays.
  /// </summary>
  internal byte[] _SerialNumber; // readonly
  internal byte[] _SubjectKeyID; // readonly
  internal int _ValidationResult; // readonly
  internal bool _Cancel;
  public int Index
  {
    get { return _Index; }
  }
  public String EntityLabel
  {
    get { return _EntityLabel; }
  }
  public String IssuerRDN
  {
    get { return _IssuerRDN; }
  }
  public byte[] SerialNumber
  {
    get { return _SerialNumber; }
  }
  public byte[] SubjectKeyID
  {
    get { return _SubjectKeyID; }
  }
  public int ValidationResult
  {
    get { return _ValidationResult; }
  }
  public bool Cancel
  {
    get { return _Cancel; }
    set { _Cancel = value; }
  }

  /// <summary>
  /// Cancel starts false.
  /// </summary>
  public JAdESSignerSignatureValidatedEventArgs()
  {
  }

}
}
