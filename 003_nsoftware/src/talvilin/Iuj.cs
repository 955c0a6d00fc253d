/*
 * Declares the same four members as Iaf, but on IuC instead of IbE, whose loaded callback is named
 * FireMessageLoaded rather than FireDocumentLoaded.
 */
namespace talvilin
{

public interface Iuj : IuC
{
	void FireExternalSign(string keyId, string algorithm, string additionalInfo, string algorithmOID, string[] data);
	void FireFormatText(string[] text, int referenceIndex, int referenceLen, string referenceTransform);
	void FireFormatElement(string[] prefix, string[] suffix, int referenceIndex, string referenceTransform, bool isText);
	void FireTimestampRequest(string keyId, string tsInternetAddress, string[] timestampNonce, bool[] handled);
}
}
