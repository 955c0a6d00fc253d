using System;
using System.ComponentModel;

namespace nsoftware.SecureBlackbox {

/// <summary>
///   Validates X.509 certificate chains, with revocation checks through CRLs and OCSP.
/// </summary>
public class CertificateValidator : Core.ICertificateValidationEvents, IDisposable {
  private Core.CertificateValidator2 obj;
  private Certificate certificate;
  private readonly CertificateList trusted = new CertificateList();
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
    obj = new Core.CertificateValidator2(this, syncObj);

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
    if (obj != null) {
      obj.Dispose();
    }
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
    get { return certificate; }
    set { certificate = value; obj.SetCertificate(value != null ? value.Unwrap() : null); }
  }

  /// <summary>Which revocation sources are consulted and which are mandatory.</summary>
  public CertificateValidatorRevocationChecks RevocationCheck {
    get { return (CertificateValidatorRevocationChecks)obj.GetRevocationCheck(); }
    set { obj.SetRevocationCheck((int)value); }
  }

  /// <summary>Whether the system's root and CA stores take part in chain building.</summary>
  public bool UseSystemCertificates {
    get { return obj.GetUseSystemStorages(); }
    set { obj.SetUseSystemStorages(value); }
  }

  public CertificateList TrustedCertificates { get { return trusted; } }

  public CertificateList UsedCertificates { get { return new CertificateList(obj.GetUsedCertificates(), true, 0); } }

  public CRLList UsedCRLs { get { return new CRLList(obj.GetUsedCrls(), true, 0); } }

  public OCSPResponseList UsedOCSPs { get { return new OCSPResponseList(obj.GetUsedOcspResponses(), true, 0); } }

  public CertificateValidatorChainValidationResults ChainValidationResult {
    get { return (CertificateValidatorChainValidationResults)obj.GetValidationDetails(); }
  }

  public int ChainValidationDetails { get { return obj.GetValidityReasonCode(); } }

  public string ValidationLog { get { return obj.GetLogText(); } }

  /// <summary>Validates the chain of Certificate; the result is in ChainValidationResult.</summary>
  public CertificateValidatorChainValidationResults Validate() {
    // The lazy license check runs on the first call when the constructor did not pass.
    if (!this.rtk_pass) {
      Core.RuntimeKeyStore.CheckLicense(265, typeof(CertificateValidator), rtk);
      this.rtk_pass = true;
    }
    try {
      obj.SetTrustedList(trusted.GetUnderlyingObject());
      return (CertificateValidatorChainValidationResults)obj.Validate();
    } catch (Core.SecureBlackboxErrorBase e) {
      throw new SecureBlackboxCertificateValidatorException(e);
    }
  }

  // The engine's events (Core.ICertificateValidationEvents), raised as this component's events; the rest have no event here.
  void Core.ICertificateValidationEvents.FireNotification(string EventID, string EventParam) {
    if (OnNotification != null) {
      OnNotification(this, new CertificateValidatorNotificationEventArgs { _EventID = EventID, _EventParam = EventParam });
    }
  }

  void Core.ICertificateValidationEvents.FireBeforeCertificateProcessing(string Cert, int Validity, int ValidationDetails) {
    if (OnBeforeCertificateProcessing != null) {
      OnBeforeCertificateProcessing(this, new CertificateValidatorBeforeCertificateProcessingEventArgs { _Cert = Cert, _Validity = Validity, _ValidationDetails = ValidationDetails });
    }
  }

  void Core.ICertificateValidationEvents.FireAfterCertificateProcessing(string Cert, int Validity, int ValidationDetails) {
    if (OnAfterCertificateProcessing != null) {
      OnAfterCertificateProcessing(this, new CertificateValidatorAfterCertificateProcessingEventArgs { _Cert = Cert, _Validity = Validity, _ValidationDetails = ValidationDetails });
    }
  }

  void Core.ICertificateValidationEvents.FireBeforeCertificateValidation(string Cert, string CACert) {
    if (OnBeforeCertificateValidation != null) {
      OnBeforeCertificateValidation(this, new CertificateValidatorBeforeCertificateValidationEventArgs { _Cert = Cert, _CACert = CACert });
    }
  }

  void Core.ICertificateValidationEvents.FireAfterCertificateValidation(string Cert, string CACert, int Validity, int ValidationDetails) {
    if (OnAfterCertificateValidation != null) {
      OnAfterCertificateValidation(this, new CertificateValidatorAfterCertificateValidationEventArgs { _Cert = Cert, _CACert = CACert, _Validity = Validity, _ValidationDetails = ValidationDetails });
    }
  }

  void Core.ICertificateValidationEvents.FireBeforeCRLDownload(string Cert, string CACert, string Location) {
    if (OnBeforeCRLDownload != null) {
      OnBeforeCRLDownload(this, new CertificateValidatorBeforeCRLDownloadEventArgs { _Cert = Cert, _CACert = CACert, _Location = Location });
    }
  }

  void Core.ICertificateValidationEvents.FireCRLNeeded(string Cert, string CACert) { }
  void Core.ICertificateValidationEvents.FireCACertificateNeeded(string Cert) { }
  void Core.ICertificateValidationEvents.FireCRLDownloaded(string Cert, string CACert, string Location) { }
  void Core.ICertificateValidationEvents.FireBeforeCACertificateDownload(string Cert, string Location) { }
  void Core.ICertificateValidationEvents.FireCACertificateDownloaded(string Cert, string Location) { }
  void Core.ICertificateValidationEvents.FireBeforeOCSPDownload(string Cert, string CACert, string Location) { }
  void Core.ICertificateValidationEvents.FireOCSPDownloaded(string Cert, string CACert, string Location) { }
  void Core.ICertificateValidationEvents.FireError(int ErrorCode, string Description) { }
  void Core.ICertificateValidationEvents.FireTLSCertValidate(string ServerHostname, string ServerIP, bool[] Accept) { }
}
}
