/*
 * Extends ISignatureReferenceEvents with external signing, timestamp requests and formatting
 * hooks. Text and the tag whitespace are arrays, so the implementer can rewrite them per Level and
 * Path.
 */
namespace App.OfficeEncryption {
public interface ISigningFormatEvents : ISignatureReferenceEvents {
	void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
	void FireFormatText(string[] Text, int TextType, int Level, string Path);
	void FireFormatElement(string[] StartTagWhitespace, string[] EndTagWhitespace, int Level, string Path, bool HasChildElements);
	void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
}

} // end of namespace App.OfficeEncryption
