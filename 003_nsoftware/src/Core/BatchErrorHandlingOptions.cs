/*
 * Integer codes for a batch's reaction to errors: stop, continue or roll back.
 */
namespace Core {
  [ClassName("BatchErrorHandlingOptions")]
  public class BatchErrorHandlingOptions {
  public const int Stop = 0;
  public const int Continue = 1;
  public const int Rollback = 2;
  }
}
