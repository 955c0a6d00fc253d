/*
 * Declares seventeen empty classes, each tagged through a local alias for Core.ClassNameAttribute
 * with a string that repeats its own class name; the classes have no members, so the attribute is
 * all they carry.
 */
using OptionSetAttribute = Core.ClassNameAttribute;
namespace velsaNo {
  /// <summary>
  /// The attribute string is spelled exactly like the class name, so renaming a class without
  /// editing its string makes the two differ.
  /// </summary>
  [OptionSetAttribute("CertificateValidityReason")]
  public class CertificateValidityReason {
  }
  [OptionSetAttribute("SignatureValidity")]
  public class SignatureValidity {
  }
  [OptionSetAttribute("CertStatus")]
  public class CertStatus {
  }
  [OptionSetAttribute("RevocationReason")]
  public class RevocationReason {
  }
  [OptionSetAttribute("CertKeyUsage")]
  public class CertKeyUsage {
  }
  [OptionSetAttribute("CertFileFormat")]
  public class CertFileFormat {
  }
  [OptionSetAttribute("NetscapeCertType")]
  public class NetscapeCertType {
  }
  [OptionSetAttribute("CertExtState")]
  public class CertExtState {
  }
  [OptionSetAttribute("CrossCertificationValidationStrategy")]
  public class CrossCertificationValidationStrategy {
  }
  [OptionSetAttribute("WeakAlgorithmHandlingMode")]
  public class WeakAlgorithmHandlingMode {
  }
  [OptionSetAttribute("AsyncSignMethod")]
  public class AsyncSignMethod {
  }
  [OptionSetAttribute("QualifiedServiceStatus")]
  public class QualifiedServiceStatus {
  }
  [OptionSetAttribute("ExternalCryptoMode")]
  public class ExternalCryptoMode {
  }
  [OptionSetAttribute("PKCS11SessionType")]
  public class PKCS11SessionType {
  }
  [OptionSetAttribute("QualifiedStatementsType")]
  public class QualifiedStatementsType {
  }
  [OptionSetAttribute("CertTypes")]
  public class CertTypes {
  }
  /// <summary>
  /// Like the classes above, this one has no body.
  /// </summary>
  [OptionSetAttribute("PKISources")]
  public class PKISources {
  }
}
