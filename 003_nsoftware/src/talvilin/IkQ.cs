/*
 * Extends IIy with a loaded call, external signing, and a timestamp request whose writable bool
 * array is named null_resp.
 */
namespace talvilin
{

public interface IkQ : IIy
{
	void  FireDocumentLoaded(bool[] validResult);
	void  FireExternalSign(string keyId, string algorithm, string additionalInfo, string algorithmOID, string[] data);
	void  FireTimestampRequest(string keyId, string tsaInternetAddress, string[] timestampNonce, bool[] null_resp);
}
}
