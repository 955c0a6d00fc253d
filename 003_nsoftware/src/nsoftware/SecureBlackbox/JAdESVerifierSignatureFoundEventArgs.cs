using System;

namespace nsoftware.SecureBlackbox
{
/// <summary>
/// Event data raised when a signature is found. Fields are internal so only the verifier assembly
/// fills them; callers read identity data and may change only the two validation flags.
/// </summary>
public class JAdESVerifierSignatureFoundEventArgs : EventArgs
{
  /// <summary>
  /// Not read by any member of this class; it travels with the internal fields.
  /// </summary>
  internal String Charset;
  internal int _Index;
  internal String _EntityLabel;
  internal String _IssuerRDN;
  internal byte[] _SerialNumber;
  internal byte[] _SubjectKeyID;
  internal bool _CertFound;
  /// <summary>
  /// Writable so the handler can decide whether the signature is checked once the certificate is
  /// loaded.
  /// </summary>
  internal bool _ValidateSignature;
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
  /// Controls whether the signature should be validated after loading the certificate.
  /// </summary>
  public bool ValidateSignature
  {
    get {
      return _ValidateSignature;
    }
    set {
      _ValidateSignature = value;
    }
  }

  /// <summary>
  /// Controls whether signer's certificate should be validated.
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
