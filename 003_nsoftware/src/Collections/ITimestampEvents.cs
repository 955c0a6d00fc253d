/*
 * Extends IContainerEvents, which brings in the chain-element and container callbacks, and adds
 * signing and timestamp requests.
 */
namespace Collections {
	public interface ITimestampEvents: IContainerEvents  {
		void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
		void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
	}
}
