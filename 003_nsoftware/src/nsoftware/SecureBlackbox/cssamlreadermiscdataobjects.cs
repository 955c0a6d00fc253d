/*
 * Defines the argument objects passed to Samlreader event handlers for an intercept hook, errors,
 * notifications, a found signature and a validated signature. Each value is held in an internal
 * field, so only code in this assembly can fill it, and most public properties are read-only. Only
 * Charset on the intercept arguments, and ValidateSignature and ValidateChain on the
 * signature-found arguments, have setters. These let a handler's choices be read back after the
 * handler returns.
 */
using System;
using System.ComponentModel;


#pragma warning disable 1591

namespace nsoftware.SecureBlackbox {
public class SamlreaderSupercoreInterceptEventArgs : EventArgs {
  internal int _opId;
  public int OpId {
    get { return _opId; }
  }


  public string Id {
    get { return _id; }
  }

  public object Obj {
    get { return _obj; }
  }

  public string Charset {
    get { return _charset; }
    // This is the only public setter in this class, and it lets a handler replace the null default
    // charset.
    set { _charset = value; }
  }


internal string _charset = null;

internal string _id = null;

internal object _obj = null;

}

public class SamlreaderErrorEventArgs : EventArgs {
  public int ErrorCode {
    get { return _ErrorCode; }
  }

  public string Description {
    get { return _Description; }
  }

/// <summary>
/// Here, unlike in the intercept arguments, Charset is an internal field with no public property,
/// so handlers can neither see nor change it.
/// </summary>
internal string Charset = null;

internal int _ErrorCode = 0;

internal string _Description = null;

}

public class SamlreaderNotificationEventArgs : EventArgs {
  public string EventID {
    get { return _EventID; }
  }

  public string EventParam {
    get { return _EventParam; }
  }

internal string Charset = null;

internal string _EventID = null;

internal string _EventParam = null;

}

public class SamlreaderSignatureFoundEventArgs : EventArgs {
  public string IssuerRDN {
    get { return _IssuerRDN; }
  }

  public byte[] SerialNumber {
    get { return _SerialNumber; }
  }

  public byte[] SubjectKeyID {
    get { return _SubjectKeyID; }
  }

  public bool CertFound {
    get { return _CertFound; }
  }

  /// <summary>
  /// Both validation flags start as false, so a handler that leaves them alone keeps signature and
  /// chain validation off.
  /// </summary>
  public bool ValidateSignature {
    get { return _ValidateSignature; }
    set { _ValidateSignature = value; }
  }

  public bool ValidateChain {
    get { return _ValidateChain; }
    set { _ValidateChain = value; }
  }

internal string Charset = null;

internal string _IssuerRDN = null;

internal byte[] _SerialNumber = null;

internal byte[] _SubjectKeyID = null;

internal bool _CertFound = false;

internal bool _ValidateSignature = false;

internal bool _ValidateChain = false;

}

public class SamlreaderSignatureValidatedEventArgs : EventArgs {
  public string IssuerRDN {
    get { return _IssuerRDN; }
  }

  public byte[] SerialNumber {
    get { return _SerialNumber; }
  }

  public byte[] SubjectKeyID {
    get { return _SubjectKeyID; }
  }

  /// <summary>
  /// This is a raw integer, and no meaning for its values is defined here; it stays 0 unless set
  /// within the assembly.
  /// </summary>
  public int ValidationResult {
    get { return _ValidationResult; }
  }

internal string Charset = null;

internal string _IssuerRDN = null;

internal byte[] _SerialNumber = null;

internal byte[] _SubjectKeyID = null;

internal int _ValidationResult = 0;

}
}
#pragma warning restore 1591
