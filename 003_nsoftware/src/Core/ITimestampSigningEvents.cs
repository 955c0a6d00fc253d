// Written from its callers: the event sink Core.JadesSigner hands timestamp requests and external-sign
// requests to (JAdESSigner implements it).
namespace Core
{
	public interface ITimestampSigningEvents
	{
		void FireTimestampRequest(string TSA, string timestampRequest, string[] timestampResponse, bool[] suppressDefault);

		void FireExternalSign(string operationId, string hashAlgorithm, string pars, string data, string[] signedData);
	}
}
