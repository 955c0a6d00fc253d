using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {

/// <summary>
///   Validates X.509 certificate chains, with revocation checks through CRLs and OCSP.
/// </summary>
public class CertificateValidator : IDisposable {
  private Core.CertificateValidatorEngine obj;
  private object syncObj;
  private string rtk;
  private bool rtk_pass;

  public delegate void OnNotificationHandler(object sender, CertificateValidatorNotificationEventArgs e);
  public delegate void OnBeforeCertificateProcessingHandler(object sender, CertificateValidatorBeforeCertificateProcessingEventArgs e);
  public delegate void OnAfterCertificateProcessingHandler(object sender, CertificateValidatorAfterCertificateProcessingEventArgs e);
  public delegate void OnBeforeCertificateValidationHandler(object sender, CertificateValidatorBeforeCertificateValidationEventArgs e);
  public delegate void OnAfterCertificateValidationHandler(object sender, CertificateValidatorAfterCertificateValidationEventArgs e);
  public delegate void OnBeforeCRLDownloadHandler(object sender, CertificateValidatorBeforeCRLDownloadEventArgs e);

  public event OnNotificationHandler OnNotification;
  public event OnBeforeCertificateProcessingHandler OnBeforeCertificateProcessing;
  public event OnAfterCertificateProcessingHandler OnAfterCertificateProcessing;
  public event OnBeforeCertificateValidationHandler OnBeforeCertificateValidation;
  public event OnAfterCertificateValidationHandler OnAfterCertificateValidation;
  public event OnBeforeCRLDownloadHandler OnBeforeCRLDownload;

  public CertificateValidator() : this((IContainer)null, (string)null) {
  }

  public CertificateValidator(string rtk) : this((IContainer)null, rtk) {
  }

  public CertificateValidator(IContainer container, string rtk) {
    Neo.NeoOuterLayerEndpoint.ConnectToSupercore();
    syncObj = new object();
    obj = new Core.CertificateValidatorEngine();
    obj.Notification = (id, param) => {
      if (OnNotification != null) {
        OnNotification(this, new CertificateValidatorNotificationEventArgs { _EventID = id, _EventParam = param });
      }
    };
    obj.BeforeCertificateProcessing = (c, v, d) => {
      if (OnBeforeCertificateProcessing != null) {
        OnBeforeCertificateProcessing(this, new CertificateValidatorBeforeCertificateProcessingEventArgs { _Cert = c.Subject, _Validity = v, _ValidationDetails = d });
      }
    };
    obj.AfterCertificateProcessing = (c, v, d) => {
      if (OnAfterCertificateProcessing != null) {
        OnAfterCertificateProcessing(this, new CertificateValidatorAfterCertificateProcessingEventArgs { _Cert = c.Subject, _Validity = v, _ValidationDetails = d });
      }
    };
    obj.BeforeCertificateValidation = (c, ca) => {
      if (OnBeforeCertificateValidation != null) {
        OnBeforeCertificateValidation(this, new CertificateValidatorBeforeCertificateValidationEventArgs { _Cert = c.Subject, _CACert = ca != null ? ca.Subject : "" });
      }
    };
    obj.AfterCertificateValidation = (c, ca, v, d) => {
      if (OnAfterCertificateValidation != null) {
        OnAfterCertificateValidation(this, new CertificateValidatorAfterCertificateValidationEventArgs { _Cert = c.Subject, _CACert = ca != null ? ca.Subject : "", _Validity = v, _ValidationDetails = d });
      }
    };
    obj.BeforeCRLDownload = (c, ca, location) => {
      if (OnBeforeCRLDownload != null) {
        OnBeforeCRLDownload(this, new CertificateValidatorBeforeCRLDownloadEventArgs { _Cert = c.Subject, _CACert = ca.Subject, _Location = location });
      }
    };

    // When the feature check passes, the license is treated as satisfied.
    if (Core.FeatureFlags.IsSupported()) {
      this.rtk_pass = true;
      return;
    }
    // An explicit runtime key is checked once here; with none, the check runs on the first method call.
    if (rtk != null) {
      this.rtk = rtk;
      Core.RuntimeKeyStore.CheckLicense(265, typeof(CertificateValidator), rtk);
      this.rtk_pass = true;
      Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
    }
  }

  public void Dispose() {
    obj = null;
  }

  [DefaultValue("")]
  [Browsable(false)]
  public string RuntimeLicense {
    get {
      if (this.rtk != null && this.rtk.Length > 0) {
        return this.rtk;
      }
      int rc = 0;
      rtk = Core.RuntimeKeyStore.GetRuntimeKey(265, typeof(CertificateValidator), ref rc);
      return rtk ?? "";
    }
    set {
      if (value == "-") {
        this.rtk = null;
        Neo.NeoOuterLayerEndpoint.SetRtk("");
        return;
      }
      if (value != null && value.Length > 0) {
        this.rtk = value;
        Neo.NeoOuterLayerEndpoint.SetRtk(rtk);
      }
    }
  }

  /// <summary>The certificate to validate.</summary>
  public Certificate Certificate {
    get { return obj.Certificate; }
    set { obj.Certificate = value; }
  }

  /// <summary>Which revocation sources are consulted and which are mandatory.</summary>
  public CertificateValidatorRevocationChecks RevocationCheck {
    get { return (CertificateValidatorRevocationChecks)obj.RevocationCheck; }
    set { obj.RevocationCheck = (int)value; }
  }

  /// <summary>Whether the system's root and CA stores take part in chain building.</summary>
  public bool UseSystemCertificates {
    get { return obj.UseSystemCertificates; }
    set { obj.UseSystemCertificates = value; }
  }

  public CertificateList TrustedCertificates { get { return obj.TrustedCertificates; } }

  public CertificateList UsedCertificates { get { return obj.UsedCertificates; } }

  public CRLList UsedCRLs { get { return obj.UsedCRLs; } }

  public OCSPResponseList UsedOCSPs { get { return obj.UsedOCSPs; } }

  public CertificateValidatorChainValidationResults ChainValidationResult {
    get { return (CertificateValidatorChainValidationResults)obj.ChainValidationResult; }
  }

  public int ChainValidationDetails { get { return obj.ChainValidationDetails; } }

  public string ValidationLog { get { return obj.ValidationLog; } }

  /// <summary>Validates the chain of Certificate; the result is in ChainValidationResult.</summary>
  public CertificateValidatorChainValidationResults Validate() {
    // The lazy license check runs on the first call when the constructor did not pass.
    if (!this.rtk_pass) {
      Core.RuntimeKeyStore.CheckLicense(265, typeof(CertificateValidator), rtk);
      this.rtk_pass = true;
    }
    try {
      return (CertificateValidatorChainValidationResults)obj.Validate();
    } catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxCertificateValidatorException(e);
    }
  }
}
}
