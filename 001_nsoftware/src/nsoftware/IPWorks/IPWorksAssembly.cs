/*
 * Supplies a license provider for a component and the event argument classes for SMTP events. At
 * runtime the provider reads a saved key from the license context, wraps it in a ComponentLicense
 * and stores it on the instance, which it casts to SMPP. In all other cases it asks LicenseHelper
 * for a design-time key, saves that key into the context, and returns an empty license. Each event
 * argument class holds internal fields behind mostly read-only properties. Byte-array properties
 * have string versions decoded with the class's Charset.
 */
using System;
using System.ComponentModel;
using System.Text;
using CertificateTools;
using Asn1Support;

namespace nsoftware.IPWorks {
  internal class SMPPExtraValues : LicenseProvider {
    /// <summary>
    /// Returns null only when context is null. A runtime call with a saved key returns a license
    /// built from that key. Every other path returns ComponentLicense(null), even when no key was
    /// found.
    /// </summary>
    public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
    {
      ComponentLicense license = null;

      if (context == null) {
        return null;
      }

      if (context.UsageMode == LicenseUsageMode.Runtime) {
        string key = null;
        // Any exception from reading the saved key is swallowed, so an unreadable key is handled
        // like a missing one and the call falls through to the design-time path.
        try {
          key = context.GetSavedLicenseKey(type, null);
        }
        catch (Exception) {};
        if (key != null) {
          // The key is turned into bytes with the system default encoding, after a NUL character
          // is appended to it.
          license = new ComponentLicense(System.Text.Encoding.Default.GetBytes(key + "\x0"));
          ((SMPP)instance).RuntimeLicense = key;
        }

        if (license != null) {
          return license;
        }
      }

      // This is always true here, because a runtime call with a license has already returned.
      if (license == null) {
        String savedKey = null;
        int result = 0;
        try {
          // The result value is passed by reference but is not examined afterwards.
          savedKey = LicenseHelper.GetDesignTimeKey(71, type, ref result);
        }
        catch {};
        if (savedKey != null) {
          // Saving the key into the context lets a later runtime call read it back through
          // GetSavedLicenseKey.
          context.SetSavedLicenseKey(type, savedKey);
        }
      }

      return new ComponentLicense(null);
    }
  }
}


namespace nsoftware.IPWorks {
public class SMTPConnectionStatusEventArgs : EventArgs {
  internal string Charset;

  internal string _ConnectionEvent;

  public string ConnectionEvent { get {return _ConnectionEvent;} }

  internal int _StatusCode;

  public int StatusCode { get {return _StatusCode;} }

  internal string _Description;

  public string Description { get {return _Description;} }

}
}


namespace nsoftware.IPWorks {
public class SMTPEndTransferEventArgs : EventArgs {
  internal string Charset;

  internal int _Direction;

  public int Direction { get {return _Direction;} }

}
}


namespace nsoftware.IPWorks {
public class SMTPErrorEventArgs : EventArgs {
  internal string Charset;

  internal int _ErrorCode;

  public int ErrorCode { get {return _ErrorCode;} }

  internal string _Description;

  public string Description { get {return _Description;} }

}
}


namespace nsoftware.IPWorks {
public class SMTPExpandEventArgs : EventArgs {
  internal string Charset;

  internal string _Address;

  public string Address { get {return _Address;} }

}
}


namespace nsoftware.IPWorks {
public class SMTPLaunchBrowserEventArgs : EventArgs {
  internal string Charset;

  internal string _URL;

  /// <summary>
  /// URL and Command have setters, so an event handler can change them, unlike most members of
  /// these argument classes.
  /// </summary>
  public string URL {
    get {return _URL;}
    set {_URL= value;}
  }

  internal string _Command;

  public string Command {
    get {return _Command;}
    set {_Command= value;}
  }

}
}


namespace nsoftware.IPWorks {
public class SMTPLogEventArgs : EventArgs {
  internal string Charset;

  internal int _LogLevel;

  public int LogLevel { get {return _LogLevel;} }

  internal string _Message;

  public string Message { get {return _Message;} }

  internal string _LogType;

  public string LogType { get {return _LogType;} }

}
}


namespace nsoftware.IPWorks {
public class SMTPPITrailEventArgs : EventArgs {
  internal string Charset;

  internal int _Direction;

  public int Direction { get {return _Direction;} }

  internal string _Message;

  public string Message { get {return _Message;} }

}
}


namespace nsoftware.IPWorks {
public class SMTPSSLServerAuthenticationEventArgs : EventArgs {
  internal string Charset;

  internal byte[] _CertEncodedB;

  public byte[] CertEncodedB { get {return _CertEncodedB;} }

  /// <summary>
  /// Decodes CertEncodedB with Charset on every read. The decoded text is not cached.
  /// </summary>
  public string CertEncoded { get {return EncodingHelper.ToText(CertEncodedB, Charset);} }

  internal string _CertSubject;

  public string CertSubject { get {return _CertSubject;} }

  internal string _CertIssuer;

  public string CertIssuer { get {return _CertIssuer;} }

  internal string _Status;

  public string Status { get {return _Status;} }

  internal bool _Accept;

  /// <summary>
  /// Accept is the only settable member of this class, so a handler can change it while every
  /// certificate detail stays read-only.
  /// </summary>
  public bool Accept {
    get {return _Accept;}
    set {_Accept= value;}
  }
}
}


namespace nsoftware.IPWorks {
public class SMTPSSLStatusEventArgs : EventArgs {
  internal string Charset;

  internal string _Message;

  public string Message { get {return _Message;} }

}
}


namespace nsoftware.IPWorks {
public class SMTPStartTransferEventArgs : EventArgs {
  internal string Charset;

  internal int _Direction;

  public int Direction { get {return _Direction;} }

}
}


namespace nsoftware.IPWorks {
public class SMTPTransferEventArgs : EventArgs {
  internal string Charset;

  internal int _Direction;

  public int Direction { get {return _Direction;} }

  internal long _BytesTransferred;

  public long BytesTransferred { get {return _BytesTransferred;} }

  internal int _PercentDone;

  public int PercentDone { get {return _PercentDone;} }

  internal byte[] _TextB;

  public byte[] TextB { get {return _TextB;} }

  /// <summary>
  /// Decodes TextB with Charset on every read, in the same way as CertEncoded.
  /// </summary>
  public string Text { get {return EncodingHelper.ToText(TextB, Charset);} }

}
}
