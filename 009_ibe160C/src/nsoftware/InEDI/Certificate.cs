namespace nsoftware.InEDI {
  /// <summary>A public key certificate; wraps the certificate engine object nq.</summary>
  public class Certificate {
    private ibe160C.nq obj;

    internal Certificate(ibe160C.nq obj) {
      this.obj = obj;
    }

    internal ibe160C.nq Unwrap() {
      return obj;
    }

    /// <summary>The certificate (PEM/Base64 encoded); "" when there is none.</summary>
    public string Encoded {
      get { return obj.R(); }
    }
  }
}
