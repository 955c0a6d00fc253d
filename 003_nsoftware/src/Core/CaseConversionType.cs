/*
 * Integer codes for case conversion: none, upper case or lower case.
 */
namespace Core {
  [ClassName("CaseConversionType")]
  public class CaseConversionType {
  public const int None = 0;
  public const int Upper = 1;
  public const int Lower = 2;
  }
}
