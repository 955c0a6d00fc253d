/*
 * Declares PDF encryption callbacks; Encrypted is a writable flag.
 */
namespace velsaNo {
  public interface IPDFEncryptorEvents {
    void FireError(int ErrorCode, string Description);
    void FireNotification(string EventID, string EventParam);
    void FireDocumentLoaded(bool[] Encrypted);
  }
}
