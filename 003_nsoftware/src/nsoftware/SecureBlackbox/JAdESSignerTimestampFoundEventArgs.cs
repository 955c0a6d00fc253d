/*
 * Describes a found timestamp and its certificate: index, label, issuer RDN, serial number,
 * subject key ID and CertFound are read-only, while ValidateTimestamp and ValidateChain are the
 * two flags handlers can set.
 */
namespace nsoftware.SecureBlackbox
{
using System;

public class JAdESSignerTimestampFoundEventArgs: EventArgs
{
  internal string Charset;
  
  /// <summary>
  /// Index has no public setter even though this field lacks the readonly note.
  /// </summary>
  internal int _Index;
  internal String _EntityLabel; // readonly
  internal String _IssuerRDN; // readonly
  internal byte[] _SerialNumber; // readonly
  internal byte[] _SubjectKeyID; // readonly
  internal bool _CertFound; // readonly
  internal bool _ValidateTimestamp;
  internal bool _ValidateChain;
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
  public bool CertFound
  {
    get { return _CertFound; }
  }
  public bool ValidateTimestamp
  {
    get { return _ValidateTimestamp; }
    set { _ValidateTimestamp = value; }
  }
  public bool ValidateChain
  {
    get { return _ValidateChain; }
    set { _ValidateChain = value; }
  }

  /// <summary>
  /// Both validation flags start false, as the constructor sets nothing.
  /// </summary>
  public JAdESSignerTimestampFoundEventArgs()
  {
  }

}
}
