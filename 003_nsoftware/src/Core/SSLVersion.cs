/*
 * TLS/SSL version flags as distinct powers of two, for example csbTLS12 | csbTLS13 = 48.
 */
namespace Core {
  [ClassName("SSLVersion")]
  public class SSLVersion {
  public const int csbSSL2 = 1;
  public const int csbSSL3 = 2;
  public const int csbTLS1 = 4;
  public const int csbTLS11 = 8;
  public const int csbTLS12 = 16;
  public const int csbTLS13 = 32;
  }
}
