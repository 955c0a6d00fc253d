/*
 * Integer request action codes starting at 1; 0 names no action.
 */
namespace Core {
  [ClassName("RequestActionType")]
  public class RequestActionType {
  public const int Get = 1;
  public const int Post = 2;
  public const int Put = 3;
  }
}
