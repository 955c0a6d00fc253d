/*
 * Declares XML signing callbacks: errors, external signing into Signature, reference resolution by
 * index and Id, and formatting hooks where XMLText and Replacement are writable.
 */
namespace velsaNo {
  public interface IXMLSignerEvents {
    void FireError(int ErrorCode, string Description);
    void FireExternalSign(string Certificate, string HashAlgorithm, string PKeyAlgorithm, string Data, string[] Signature);
    void FireResolveReference(int ReferenceIndex, string Id);
    void FireFormatText(string[] XMLText, int ReferenceIndex, int FormattingContext, string Namespace);
    void FireFormatElement(string[] XMLText, string[] Replacement, int ReferenceIndex, string TagName, bool FormatIfUnknown);
    void FireNotification(string EventID, string EventParam);
  }
}
