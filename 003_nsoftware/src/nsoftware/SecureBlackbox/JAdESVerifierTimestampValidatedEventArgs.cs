using System;

namespace nsoftware.SecureBlackbox
{
/// <summary>
/// Event data raised after a timestamp is checked, carrying separate codes for the timestamp and
/// for its signer's certificate chain.
/// </summary>
public class JAdESVerifierTimestampValidatedEventArgs : EventArgs
{
  internal String Charset;
  internal int _Index;
  internal String _EntityLabel;
  internal String _IssuerRDN;
  internal byte[] _SerialNumber;
  internal byte[] _SubjectKeyID;
  /// <summary>
  /// Kept as a string, so its format comes from the verifier and is not parsed here.
  /// </summary>
  internal String _Time;
  internal int _ValidationResult;
  /// <summary>
  /// Distinct from ValidationResult: this code covers the certificate chain, the other the
  /// timestamp itself.
  /// </summary>
  internal int _ChainValidationResult;
  internal int _ChainValidationDetails;
  /// <summary>
  /// The only member a handler can write.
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
  /// Contains the time at which the timestamp was issued.
  /// </summary>
  public String Time
  {
    get {
      return _Time;
    }
  }

  /// <summary>
  /// Contains the timestamp validity code.
  /// </summary>
  public int ValidationResult
  {
    get {
      return _ValidationResult;
    }
  }

  /// <summary>
  /// Validity code for the timestamp signer's certificate.
  /// </summary>
  public int ChainValidationResult
  {
    get {
      return _ChainValidationResult;
    }
  }

  /// <summary>
  /// Validity details for the timestamp signer's certificate.
  /// </summary>
  public int ChainValidationDetails
  {
    get {
      return _ChainValidationDetails;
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
