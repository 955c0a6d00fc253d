/*
 * Integer status codes for an operation's lifecycle; numbering starts at 1, so 0 matches no named
 * status.
 */
namespace Core {
  [ClassName("OperationStatusType")]
  public class OperationStatusType {
  public const int Pending = 1;
  public const int Running = 2;
  public const int Paused = 3;
  public const int Completed = 4;
  public const int Failed = 5;
  public const int Cancelled = 6;
  public const int TimedOut = 7;
  }
}
