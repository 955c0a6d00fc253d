/*
 * Declares XML encryption formatting callbacks; XMLText and Replacement are writable, so the
 * handler can rewrite text or elements.
 */
namespace velsaNo {
  public interface IXMLEncryptorEvents {
    void FireError(int ErrorCode, string Description);
    void FireFormatText(string[] XMLText, int ReferenceIndex, int FormattingContext, string Namespace);
    void FireFormatElement(string[] XMLText, string[] Replacement, int ReferenceIndex, string TagName, bool FormatIfUnknown);
    void FireNotification(string EventID, string EventParam);
  }
}
