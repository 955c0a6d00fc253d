using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using App.Transactions;
namespace nsoftware.ZenviRio {

/// <summary>
/// Returns null when there is no license context.
/// </summary>
internal sealed class EstimateExtraValues: System.ComponentModel.LicenseProvider {
  public override System.ComponentModel.License GetLicense(System.ComponentModel.LicenseContext context, System.Type type, object instance, bool allowExceptions) {
    int result = 0;
    App.Transactions.LicenseBlob verd = null;
    bool condition = !(null == context);
    if (!condition) {
      return null;
    }
    condition = !(context.UsageMode == System.ComponentModel.LicenseUsageMode.Runtime);
    if (!condition) {
      string lic = null;
      try {
        // A SecurityException counts as having no saved key, so execution falls through to the
        // key-generation step.
        lic = context.GetSavedLicenseKey(type, null);
      } catch (System.Security.SecurityException) {
      }
      condition = lic == null;
      if (!condition) {
        // A NUL terminator is appended before the key becomes bytes in the system default code
        // page, so the blob gets a terminated buffer.
        verd = new App.Transactions.LicenseBlob(System.Text.Encoding.Default.GetBytes((lic + "\0")));
        // The instance must be an Estimate; the saved key is copied onto its RuntimeLicense.
        Estimate est = (Estimate)instance;
        est.RuntimeLicense = lic;
      }
      condition = verd == null;
      if (!condition) {
        return verd;
      }
    }
    // Reached at design time, or at runtime when no saved key was found.
    condition = !(verd == null);
    if (!condition) {
      string lic = null;
      try {
        // Any exception leaves the key null, so nothing is saved.
        lic = App.Transactions.LicenseKeyGenerator.B(62,type,ref result);
      } catch (System.Exception) {
      }
      condition = lic == null;
      if (!condition) {
        context.SetSavedLicenseKey(type, lic);
      }
    }
    // This path always returns a blob with null data, even when no key could be generated or
    // saved.
    return new App.Transactions.LicenseBlob(null);
  }
}

/// <summary>
///   The AboutEstimate property editor.
/// </summary>
[System.Runtime.InteropServices.ComVisible(false)]
public class AboutEstimateTypeEditor : App.Transactions.TypeEditorBase {
  public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value) {
    return p(62, context, provider, value);
  }
}

public class InvoiceErrorEventArgs : System.EventArgs {
  internal string Charset = null;
  /// <summary>
  ///   The error code that was returned.
  /// </summary>
  public int ErrorCode {
    get { return _ErrorCode; }
  }
  internal int _ErrorCode = 0;

  /// <summary>
  ///   A description of the error that was encountered.
  /// </summary>
  public string Description {
    get { return _Description; }
  }
  internal string _Description = null;

}

public class InvoiceSSLServerAuthenticationEventArgs : System.EventArgs {
  internal string Charset = null;
  /// <summary>
  ///   The certificate that the server provides (Read Only).
  /// </summary>
  public byte[] CertEncodedB {
    get { return _CertEncodedB; }
  }
  internal byte[] _CertEncodedB = null;

  public string CertEncoded {
    // Text form of CertEncodedB, built using this event's Charset.
    get { return App.Transactions.CertificateTextEncoder.G(CertEncodedB, this.Charset); }
  }

  /// <summary>
  ///   The subject of the certificate.
  /// </summary>
  public string CertSubject {
    get { return _CertSubject; }
  }
  internal string _CertSubject = null;

  /// <summary>
  ///   The issuer of the certificate.
  /// </summary>
  public string CertIssuer {
    get { return _CertIssuer; }
  }
  internal string _CertIssuer = null;

  /// <summary>
  ///   The status of the certificate.
  /// </summary>
  public string Status {
    get { return _Status; }
  }
  internal string _Status = null;

  /// <summary>
  ///   Indicates that the connection should be accepted.
  /// </summary>
  public bool Accept {
    // False unless a handler sets it to true.
    get { return _Accept; }
    set { _Accept = value; }
  }
  internal bool _Accept = false;

}

public class InvoiceSSLStatusEventArgs : System.EventArgs {
  internal string Charset = null;
  /// <summary>
  ///   Contains information about the progress of the secure connection.
  /// </summary>
  public string Message {
    get { return _Message; }
  }
  internal string _Message = null;

}

public class InvoiceStatusEventArgs : System.EventArgs {
  internal string Charset = null;
  /// <summary>
  ///   The status message for this event.
  /// </summary>
  public string Message {
    get { return _Message; }
  }
  internal string _Message = null;

}

public class InvoiceWarningEventArgs : System.EventArgs {
  internal string Charset = null;
  /// <summary>
  ///   The warning code.
  /// </summary>
  public int Code {
    get { return _Code; }
  }
  internal int _Code = 0;

  /// <summary>
  ///   A description of the warning that was encountered.
  /// </summary>
  public string Description {
    get { return _Description; }
  }
  internal string _Description = null;

}
}
