/*
 * Integer revocation-check codes naming whether OCSP, CRL or both are used, in which order, and
 * how strictly.
 */
namespace Core {
  [ClassName("RevocationCheckOption")]
  public class RevocationCheckOption {
  public const int None = 0;
  public const int OcspOnly = 1;
  public const int CrlOnly = 2;
  public const int OcspThenCrl = 3;
  public const int CrlThenOcsp = 4;
  public const int BestEffort = 5;
  public const int Required = 6;
  public const int Preferred = 7;
  public const int Disabled = 8;
  }
}
