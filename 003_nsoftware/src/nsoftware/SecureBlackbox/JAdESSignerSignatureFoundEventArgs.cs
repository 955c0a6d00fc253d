/*
 * Describes a found signature and its signing certificate: index, label, issuer RDN, serial
 * number, subject key ID and CertFound are read-only. ValidateSignature and ValidateChain are the
 * two flags a handler can set.
 */
namespace nsoftware.SecureBlackbox
{
using System;

public class JAdESSignerSignatureFoundEventArgs: EventArgs
{
  internal string Charset;
  
  /// <summary>
  /// This field lacks the readonly note, yet Index still has no public setter.
  /// </summary>
  internal int _Index;
  internal String _EntityLabel; // readonly
  internal String _IssuerRDN; // readonly
  /// <summary>
  /// SerialNumber and SubjectKeyID return these arrays directly, not copies.
  /// </summary>
  internal byte[] _SerialNumber; // readonly
  internal byte[] _SubjectKeyID; // readonly
  internal bool _CertFound; // readonly
  internal bool _ValidateSignature;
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
  public bool ValidateSignature
  {
    get { return _ValidateSignature; }
    set { _ValidateSignature = value; }
  }
  public bool ValidateChain
  {
    get { return _ValidateChain; }
    set { _ValidateChain = value; }
  }

  public JAdESSignerSignatureFoundEventArgs()
  {
  }

}
}
