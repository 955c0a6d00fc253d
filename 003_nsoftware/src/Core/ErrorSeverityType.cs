/*
 * Integer severity levels, rising from information through warning to error.
 */
namespace Core {
  [ClassName("ErrorSeverityType")]
  public class ErrorSeverityType {
  public const int Information = 0;
  public const int Warning = 1;
  public const int Error = 2;
  }
}
