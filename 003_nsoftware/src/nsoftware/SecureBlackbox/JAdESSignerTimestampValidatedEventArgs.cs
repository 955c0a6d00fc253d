/*
 * Reports a validated timestamp: the index, label, issuer RDN, serial number, subject key ID, time
 * string, validation result, and chain validation result and details are all read-only. Cancel is
 * the only property a handler can set.
 */
namespace nsoftware.SecureBlackbox
{
using System;

public class JAdESSignerTimestampValidatedEventArgs: EventArgs
{
  internal string Charset;
  
  internal int _Index;
  internal String _EntityLabel; // readonly
  internal String _IssuerRDN; // readonly
  internal byte[] _SerialNumber; // readonly
  internal byte[] _SubjectKeyID; // readonly
  /// <summary>
  /// Time is held as a string; nothing here parses it.
  /// </summary>
  internal String _Time; // readonly
  internal int _ValidationResult; // readonly
  internal int _ChainValidationResult; // readonly
  internal int _ChainValidationDetails; // readonly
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
  public String Time
  {
    get { return _Time; }
  }
  public int ValidationResult
  {
    get { return _ValidationResult; }
  }
  public int ChainValidationResult
  {
    get { return _ChainValidationResult; }
  }
  public int ChainValidationDetails
  {
    get { return _ChainValidationDetails; }
  }
  public bool Cancel
  {
    get { return _Cancel; }
    set { _Cancel = value; }
  }

  /// <summary>
  /// Until assembly code fills them, every string and array is null, every int is 0 and Cancel is
  /// false.
  /// </summary>
  public JAdESSignerTimestampValidatedEventArgs()
  {
  }

}
}
