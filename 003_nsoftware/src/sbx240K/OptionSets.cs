#pragma warning disable 1591


namespace sbx240k {
  // ###########################################################################

  [fE("CrossCertificationValidationStrategy")]
  public class CrossCertificationValidationStrategy {
    /// <summary>
    /// The constructor does nothing because the class declares no fields, so an instance carries no
    /// value of its own.
    /// </summary>
    public CrossCertificationValidationStrategy() { }
  }

  // ###########################################################################

  [fE("WeakAlgorithmHandlingMode")]
  public class WeakAlgorithmHandlingMode {
    public WeakAlgorithmHandlingMode() { }
  }

  // ###########################################################################

  [fE("AsyncSignMethod")]
  public class AsyncSignMethod {
    public AsyncSignMethod() { }
  }

  // ###########################################################################

  [fE("QualifiedServiceStatus")]
  public class QualifiedServiceStatus {
    public QualifiedServiceStatus() { }
  }

  // ###########################################################################

  [fE("ExternalCryptoMode")]
  public class ExternalCryptoMode {
    public ExternalCryptoMode() { }
  }

  // ###########################################################################

  [fE("PKCS11SessionType")]
  public class PKCS11SessionType {
    public PKCS11SessionType() { }
  }

  // ###########################################################################

  [fE("QualifiedStatementsType")]
  public class QualifiedStatementsType {
    public QualifiedStatementsType() { }
  }

  // ###########################################################################

  [fE("CertTypes")]
  public class CertTypes {
    public CertTypes() { }
  }

  // ###########################################################################

  [fE("PKISources")]
  public class PKISources {
    /// <summary>
    /// As with every class here, instances hold no state and differ only by reference identity.
    /// </summary>
    public PKISources() { }
  }

  // ###########################################################################
}

#pragma warning restore 1591
