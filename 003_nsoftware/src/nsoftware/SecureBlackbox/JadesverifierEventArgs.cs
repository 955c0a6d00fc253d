/*
 * Supplies licensing for the Jadessigner component through a LicenseProvider, a design-time type
 * editor that passes every edit to its base class with the number 831, and the argument classes
 * for the Jadesverifier component's events. GetLicense reads a key saved in the license context at
 * runtime and hands it to the component; otherwise it looks up a key and saves it into the
 * context. Each event-argument class keeps its data in internal fields, which only code in the
 * same assembly can set, and exposes them through public properties. Only a few properties have
 * setters, and those are the values a handler can change.
 */
using System;

namespace nsoftware.SecureBlackbox {
internal sealed class JadessignerExtraValues: System.ComponentModel.LicenseProvider {
  /// <summary>
  /// Returns null when there is no license context. Otherwise every path returns a K: either the
  /// one built from a saved runtime key, or K(null) after the lookup and save below.
  /// </summary>
  public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, Type type, object instance, bool allowExceptions) {
    int err = 0;
    sbx220w.K key = null;
    // With no context there is nothing to read or save, so control falls through to return null.
    if ((null != context))
    {
      // At runtime, a key already saved in the context is used before any other source.
      if ((context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime))
      {
        string s = null;
        try
        {
          // A SecurityException from the context is swallowed, which leaves s null, so the code
          // below proceeds as if no key had been saved.
          s = context.GetSavedLicenseKey(type, null);
        }
        catch (System.Security.SecurityException)
        {
        }
        if ((s != null)) 
        {
          // A trailing NUL is added before encoding with the system default encoding. In a
          // single-byte encoding, a saved key "ABC" becomes four bytes: 'A', 'B', 'C', 0.
          key = new sbx220w.K(System.Text.Encoding.Default.GetBytes(s + '\0'));
          // The same string is also copied to the component's RuntimeLicense. Here instance must
          // be a Jadessigner, or the cast throws InvalidCastException.
          nsoftware.SecureBlackbox.Jadessigner c = (nsoftware.SecureBlackbox.Jadessigner)instance;
          c.RuntimeLicense = s;
        } // end if
        // Returning here skips the lookup below, so a runtime key found in the context is never
        // replaced.
        if ((key != null)) 
          return key;
      } // end if
      // Reached at design time, or at runtime when the context holds no saved key.
      if ((key == null))
      {
        string s = null;
        try
        {
          // Any exception from this lookup is swallowed, which leaves s null so nothing is saved.
          s = sbx220w.f.S(831, type, ref err);
        }
        catch (Exception)
        {
        }
        if ((s != null)) 
        {
          // A non-null result is stored in the context for this type, where the runtime branch
          // above reads it back through GetSavedLicenseKey.
          context.SetSavedLicenseKey(type, s);
        }
      } // end if
      // This branch returns K built from null whether or not a key was found and saved.
      return new sbx220w.K(null);
    } // end if
    return null;
  }
}

/// <summary>Provides design-time editor support for the Jadessigner Component Property Editor.</summary>
[System.Runtime.InteropServices.ComVisible(false)]
public class AboutJadessignerTypeEditor : sbx220w.n {
  /// <summary>
  /// Every edit goes to the inherited X with the fixed number 831 and the caller's arguments
  /// unchanged, and its result becomes the returned value.
  /// </summary>
  public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, System.IServiceProvider provider, object value)
  {
    return X(831, context, provider, value);
  }

}

/// <summary>
/// All values except Action are read-only to handlers. Action is a plain int with a setter, no
/// range check and a starting value of 0.
/// </summary>
public class JadesverifierChainElementDownloadEventArgs : System.EventArgs {
  /// <summary>
  /// Charset has no public accessor, so in this and every class below it is visible only inside
  /// this assembly and never to event handlers.
  /// </summary>
  internal string Charset = null;

  internal int _Kind = 0;
  public int Kind { get {
      return _Kind;
    }
  }

  internal string _CertRDN = null;
  public string CertRDN { get {
      return _CertRDN;
    }
  }

  internal string _CACertRDN = null;
  public string CACertRDN { get {
      return _CACertRDN;
    }
  }

  internal string _Location = null;
  public string Location { get {
      return _Location;
    }
  }

  internal int _Action = 0;
  public int Action { get {
      return _Action;
    } set {
      _Action = value;
    }
  }

}

/// <summary>
/// Unlike the download event, this one carries no Location and no settable Action, so every value
/// is read-only to a handler.
/// </summary>
public class JadesverifierChainElementNeededEventArgs : System.EventArgs {
  internal string Charset = null;

  internal int _Kind = 0;
  public int Kind { get {
      return _Kind;
    }
  }

  internal string _CertRDN = null;
  public string CertRDN { get {
      return _CertRDN;
    }
  }

  internal string _CACertRDN = null;
  public string CACertRDN { get {
      return _CACertRDN;
    }
  }

}

/// <summary>
/// Body returns the stored array itself rather than a copy, so a handler that changes its elements
/// changes the event's data. URI is the only settable value.
/// </summary>
public class JadesverifierChainElementStoreEventArgs : System.EventArgs {
  internal string Charset = null;

  internal int _Kind = 0;
  public int Kind { get {
      return _Kind;
    }
  }

  internal byte[] _Body = null;
  public byte[] Body { get {
      return _Body;
    }
  }

  internal string _URI = null;
  public string URI { get {
      return _URI;
    } set {
      _URI = value;
    }
  }

}

/// <summary>
/// Read-only report of an index, a subject RDN and two integer codes, which default to 0 or null
/// until set within the assembly.
/// </summary>
public class JadesverifierChainValidatedEventArgs : System.EventArgs {
  internal string Charset = null;

  internal int _Index = 0;
  public int Index { get {
      return _Index;
    }
  }

  internal string _SubjectRDN = null;
  public string SubjectRDN { get {
      return _SubjectRDN;
    }
  }

  internal int _ValidationResult = 0;
  public int ValidationResult { get {
      return _ValidationResult;
    }
  }

  internal int _ValidationDetails = 0;
  public int ValidationDetails { get {
      return _ValidationDetails;
    }
  }

}

/// <summary>
/// EventKind is a string here, unlike the integer Kind of the chain element events. Action is the
/// only value a handler can set.
/// </summary>
public class JadesverifierChainValidationProgressEventArgs : System.EventArgs {
  internal string Charset = null;

  internal string _EventKind = null;
  public string EventKind { get {
      return _EventKind;
    }
  }

  internal string _CertRDN = null;
  public string CertRDN { get {
      return _CertRDN;
    }
  }

  internal string _CACertRDN = null;
  public string CACertRDN { get {
      return _CACertRDN;
    }
  }

  internal int _Action = 0;
  public int Action { get {
      return _Action;
    } set {
      _Action = value;
    }
  }

}

/// <summary>
/// Cancel starts false and is the event's only value, so a handler that leaves it untouched keeps
/// that default.
/// </summary>
public class JadesverifierLoadedEventArgs : System.EventArgs {
  internal string Charset = null;

  internal bool _Cancel = false;
  public bool Cancel { get {
      return _Cancel;
    } set {
      _Cancel = value;
    }
  }

}

/// <summary>
/// Carries two strings, an event ID and its parameter, both read-only to handlers.
/// </summary>
public class JadesverifierNotificationEventArgs : System.EventArgs {
  internal string Charset = null;

  internal string _EventID = null;
  public string EventID { get {
      return _EventID;
    }
  }

  internal string _EventParam = null;
  public string EventParam { get {
      return _EventParam;
    }
  }

}

/// <summary>
/// URI and ContentType are read-only, while Base64 starts false and can be set by a handler.
/// </summary>
public class JadesverifierObjectNeededEventArgs : System.EventArgs {
  internal string Charset = null;

  internal string _URI = null;
  public string URI { get {
      return _URI;
    }
  }

  internal string _ContentType = null;
  public string ContentType { get {
      return _ContentType;
    }
  }

  internal bool _Base64 = false;
  public bool Base64 { get {
      return _Base64;
    } set {
      _Base64 = value;
    }
  }

}

/// <summary>
/// Hash returns the stored array rather than a copy. Valid starts false, so it stays false unless a
/// handler or code in this assembly sets it.
/// </summary>
public class JadesverifierObjectValidateEventArgs : System.EventArgs {
  internal string Charset = null;

  internal string _URI = null;
  public string URI { get {
      return _URI;
    }
  }

  internal string _ContentType = null;
  public string ContentType { get {
      return _ContentType;
    }
  }

  internal string _HashAlgorithm = null;
  public string HashAlgorithm { get {
      return _HashAlgorithm;
    }
  }

  internal byte[] _Hash = null;
  public byte[] Hash { get {
      return _Hash;
    }
  }

  internal bool _Base64 = false;
  public bool Base64 { get {
      return _Base64;
    }
  }

  internal bool _Valid = false;
  public bool Valid { get {
      return _Valid;
    } set {
      _Valid = value;
    }
  }

}

/// <summary>
/// ValidateSignature and ValidateChain both start false and are the only settable values. The
/// serial number and key ID arrays are returned without copying.
/// </summary>
public class JadesverifierSignatureFoundEventArgs : System.EventArgs {
  internal string Charset = null;

  internal int _Index = 0;
  public int Index { get {
      return _Index;
    }
  }

  internal string _IssuerRDN = null;
  public string IssuerRDN { get {
      return _IssuerRDN;
    }
  }

  internal byte[] _SerialNumber = null;
  public byte[] SerialNumber { get {
      return _SerialNumber;
    }
  }

  internal byte[] _SubjectKeyID = null;
  public byte[] SubjectKeyID { get {
      return _SubjectKeyID;
    }
  }

  internal bool _CertFound = false;
  public bool CertFound { get {
      return _CertFound;
    }
  }

  internal bool _ValidateSignature = false;
  public bool ValidateSignature { get {
      return _ValidateSignature;
    } set {
      _ValidateSignature = value;
    }
  }

  internal bool _ValidateChain = false;
  public bool ValidateChain { get {
      return _ValidateChain;
    } set {
      _ValidateChain = value;
    }
  }

}

/// <summary>
/// Repeats the identifying values of the signature-found event and adds an integer result, all of
/// them read-only.
/// </summary>
public class JadesverifierSignatureValidatedEventArgs : System.EventArgs {
  internal string Charset = null;

  internal int _Index = 0;
  public int Index { get {
      return _Index;
    }
  }

  internal string _IssuerRDN = null;
  public string IssuerRDN { get {
      return _IssuerRDN;
    }
  }

  internal byte[] _SerialNumber = null;
  public byte[] SerialNumber { get {
      return _SerialNumber;
    }
  }

  internal byte[] _SubjectKeyID = null;
  public byte[] SubjectKeyID { get {
      return _SubjectKeyID;
    }
  }

  internal int _ValidationResult = 0;
  public int ValidationResult { get {
      return _ValidationResult;
    }
  }

}

/// <summary>
/// Mirrors the signature-found event, with ValidateTimestamp in place of ValidateSignature. Both
/// flags start false and are the only settable values.
/// </summary>
public class JadesverifierTimestampFoundEventArgs : System.EventArgs {
  internal string Charset = null;

  internal int _Index = 0;
  public int Index { get {
      return _Index;
    }
  }

  internal string _IssuerRDN = null;
  public string IssuerRDN { get {
      return _IssuerRDN;
    }
  }

  internal byte[] _SerialNumber = null;
  public byte[] SerialNumber { get {
      return _SerialNumber;
    }
  }

  internal byte[] _SubjectKeyID = null;
  public byte[] SubjectKeyID { get {
      return _SubjectKeyID;
    }
  }

  internal bool _CertFound = false;
  public bool CertFound { get {
      return _CertFound;
    }
  }

  internal bool _ValidateTimestamp = false;
  public bool ValidateTimestamp { get {
      return _ValidateTimestamp;
    } set {
      _ValidateTimestamp = value;
    }
  }

  internal bool _ValidateChain = false;
  public bool ValidateChain { get {
      return _ValidateChain;
    } set {
      _ValidateChain = value;
    }
  }

}

/// <summary>
/// Time is held as a string rather than a DateTime, so handlers receive it in the form it was
/// stored. All values, including both chain codes, are read-only.
/// </summary>
public class JadesverifierTimestampValidatedEventArgs : System.EventArgs {
  internal string Charset = null;

  internal int _Index = 0;
  public int Index { get {
      return _Index;
    }
  }

  internal string _IssuerRDN = null;
  public string IssuerRDN { get {
      return _IssuerRDN;
    }
  }

  internal byte[] _SerialNumber = null;
  public byte[] SerialNumber { get {
      return _SerialNumber;
    }
  }

  internal byte[] _SubjectKeyID = null;
  public byte[] SubjectKeyID { get {
      return _SubjectKeyID;
    }
  }

  internal string _Time = null;
  public string Time { get {
      return _Time;
    }
  }

  internal int _ValidationResult = 0;
  public int ValidationResult { get {
      return _ValidationResult;
    }
  }

  internal int _ChainValidationResult = 0;
  public int ChainValidationResult { get {
      return _ChainValidationResult;
    }
  }

  internal int _ChainValidationDetails = 0;
  public int ChainValidationDetails { get {
      return _ChainValidationDetails;
    }
  }

}

/// <summary>
/// Accept starts false, so the property reads false unless a handler or code in this assembly sets
/// it to true.
/// </summary>
public class JadesverifierTLSCertValidateEventArgs : System.EventArgs {
  internal string Charset = null;

  internal string _ServerHost = null;
  public string ServerHost { get {
      return _ServerHost;
    }
  }

  internal string _ServerIP = null;
  public string ServerIP { get {
      return _ServerIP;
    }
  }

  internal bool _Accept = false;
  public bool Accept { get {
      return _Accept;
    } set {
      _Accept = value;
    }
  }

}
}
