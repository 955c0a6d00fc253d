/*
 * Declares formatting callbacks. FireFormatText and FireFormatElement pass Text and the start-tag
 * and end-tag whitespace as arrays, so the implementer can rewrite them for each Level and Path.
 */
namespace Collections {
	public interface IFormatEvents {
		void FireError(int ErrorCode, string Description);
		void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
		void FireResolveReference(int ReferenceIndex, string URI);
		void FireFormatText(string[] Text, int TextType, int Level, string Path);
		void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements);
		void FireNotification(string EventID, string EventParam);
	}
}
