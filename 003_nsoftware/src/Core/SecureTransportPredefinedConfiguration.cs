/*
 * Integer codes selecting a predefined secure transport setup: default, strict, compatible or
 * legacy.
 */
namespace Core {
  [ClassName("SecureTransportPredefinedConfiguration")]
  public class SecureTransportPredefinedConfiguration {
  public const int Default = 0;
  public const int Strict = 1;
  public const int Compatible = 2;
  public const int Legacy = 3;
  }
}
