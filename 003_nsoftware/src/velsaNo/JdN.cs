/*
 * Declares only error and notification callbacks, with no writable slots.
 */
namespace velsaNo {
  public interface JdN {
    void FireError(int ErrorCode, string Description);
    void FireNotification(string EventID, string EventParam);
  }
}
