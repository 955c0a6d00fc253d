/*
 * Integer codes telling whether an error came from the client or the server.
 */
namespace Core {
  [ClassName("ErrorOriginType")]
  public class ErrorOriginType {
  public const int Client = 0;
  public const int Server = 1;
  }
}
