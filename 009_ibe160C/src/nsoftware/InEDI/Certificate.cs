namespace nsoftware.InEDI {
  /// <summary>A public key certificate; wraps the certificate engine object CertificateObject.</summary>
  public class Certificate {
    private ibe160C.CertificateObject obj;

    internal Certificate(ibe160C.CertificateObject obj) {
      this.obj = obj;
    }

    internal ibe160C.CertificateObject Unwrap() {
      return obj;
    }

    /// <summary>The certificate (PEM/Base64 encoded); "" when there is none.</summary>
    public string Encoded {
      get { return obj.R(); }
    }
  }
}
