using System;

namespace nsoftware.SecureBlackbox
{
/// <summary>
/// Event data raised after a signature is checked. Only Cancel is writable by the handler.
/// </summary>
public class JAdESVerifierSignatureValidatedEventArgs : EventArgs
{
  internal String Charset;
  internal int _Index;
  internal String _EntityLabel;
  internal String _IssuerRDN;
  internal byte[] _SerialNumber;
  internal byte[] _SubjectKeyID;
  /// <summary>
  /// Raw integer code; this class gives it no meaning.
  /// </summary>
  internal int _ValidationResult;
  /// <summary>
  /// Starts false unless the verifier sets it, since bool fields default to false.
  /// </summary>
  internal bool _Cancel;

  /// <summary>
  /// Contains the signature/timestamp index.
  /// </summary>
  public int Index
  {
    get {
      return _Index;
    }
  }

  /// <summary>
  /// Contains the entity's identifier.
  /// </summary>
  public String EntityLabel
  {
    get {
      return _EntityLabel;
    }
  }

  /// <summary>
  /// Contains the issuer's distinguished name.
  /// </summary>
  public String IssuerRDN
  {
    get {
      return _IssuerRDN;
    }
  }

  /// <summary>
  /// Contains the certificate's serial number.
  /// </summary>
  public byte[] SerialNumber
  {
    get {
      return _SerialNumber;
    }
  }

  /// <summary>
  /// Contains the key id.
  /// </summary>
  public byte[] SubjectKeyID
  {
    get {
      return _SubjectKeyID;
    }
  }

  /// <summary>
  /// Contains the signature validity code.
  /// </summary>
  public int ValidationResult
  {
    get {
      return _ValidationResult;
    }
  }

  /// <summary>
  /// Whether to stop the validation.
  /// </summary>
  public bool Cancel
  {
    get {
      return _Cancel;
    }
    set {
      _Cancel = value;
    }
  }

}

}
