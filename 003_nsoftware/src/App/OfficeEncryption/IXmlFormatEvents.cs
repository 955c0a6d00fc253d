/*
 * XML output callbacks for reference resolution by index and URI and for external signing.
 * Formatting hooks let the implementer rewrite text and the whitespace around tags for each
 * element Level and Path.
 */
namespace App.OfficeEncryption {
public interface IXmlFormatEvents {
	void FireError(int ErrorCode, string Description);
	void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
	void FireResolveReference(int ReferenceIndex, string URI);
	void FireFormatText(string[] Text, int TextType, int Level, string Path);
	void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements);
	void FireNotification(string EventID, string EventParam);
}

} // end of namespace App.OfficeEncryption
