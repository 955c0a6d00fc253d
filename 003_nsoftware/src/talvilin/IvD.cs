/*
 * Adds to Ivk external signing and decryption, a timestamp request, and a pre-render widget call
 * with writable handled and cancel flags.
 */
namespace talvilin
{

public interface IvD : Ivk
{
	void FireExternalSign(string keyId, string algorithm, string additionalInfo, string algorithmOID, string[] data);
	void FireExternalDecrypt(string algorithm, string additionalInfo, string algorithmOID, string dataOID, string[] data);
	void FireTimestampRequest(string keyId, string tsInternetAddress, string[] timestampNonce, bool[] handled);
	void FirePreRenderWidget(bool[] handled, bool[] cancel);
}
}
