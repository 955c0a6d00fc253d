/*
 * Adds external signing and a timestamp request to Ikp, with the same signatures as in IkQ.
 */
namespace talvilin
{

public interface IkT : Ikp
{
	void FireExternalSign(string keyId, string algorithm, string additionalInfo, string algorithmOID, string[] data);
	void FireTimestampRequest(string keyId, string tsaInternetAddress, string[] timestampNonce, bool[] handled);
}
}
