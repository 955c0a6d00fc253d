/*
 * Extends IbE with external signing, the two formatting hooks, and a timestamp request whose nonce
 * and handled arrays the handler can write.
 */
namespace talvilin
{

public interface Iaf : IbE
{
	void  FireExternalSign(string keyId, string algorithm, string additionalInfo, string algorithmOID, string[] data);
	void  FireFormatText(string[] text, int referenceIndex, int referenceLen, string referenceTransform);
	void  FireFormatElement(string[] prefix, string[] suffix, int referenceIndex, string referenceTransform, bool isText);
	void  FireTimestampRequest(string keyId, string tsInternetAddress, string[] timestampNonce, bool[] handled);
}
}
