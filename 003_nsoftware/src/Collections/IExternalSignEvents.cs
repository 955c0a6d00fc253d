/*
 * Extends ILoadEvents with external signing and timestamp-request callbacks, both answered through
 * array parameters.
 */
namespace Collections {
	public interface IExternalSignEvents: ILoadEvents  {
		void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
		void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
	}
}
