using System;

namespace nsoftware.SecureBlackbox
{
/// <summary>
/// Event data raised when a timestamp is found, shaped like the signature-found data but with
/// ValidateTimestamp in place of ValidateSignature.
/// </summary>
public class JAdESVerifierTimestampFoundEventArgs : EventArgs
{
  internal String Charset;
  internal int _Index;
  internal String _EntityLabel;
  internal String _IssuerRDN;
  internal byte[] _SerialNumber;
  internal byte[] _SubjectKeyID;
  internal bool _CertFound;
  /// <summary>
  /// Writable so the handler can decide whether the timestamp is checked once its certificate is
  /// loaded.
  /// </summary>
  internal bool _ValidateTimestamp;
  /// <summary>
  /// Applies to the timestamp signer's certificate, not to the main signer's.
  /// </summary>
  internal bool _ValidateChain;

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
  /// Indicates whether the certificate was loaded.
  /// </summary>
  public bool CertFound
  {
    get {
      return _CertFound;
    }
  }

  /// <summary>
  /// Controls whether the timestamp should be validated after loading the certificate.
  /// </summary>
  public bool ValidateTimestamp
  {
    get {
      return _ValidateTimestamp;
    }
    set {
      _ValidateTimestamp = value;
    }
  }

  /// <summary>
  /// Controls whether the signer certificate of the timestamp should be validated.
  /// </summary>
  public bool ValidateChain
  {
    get {
      return _ValidateChain;
    }
    set {
      _ValidateChain = value;
    }
  }

}

}
