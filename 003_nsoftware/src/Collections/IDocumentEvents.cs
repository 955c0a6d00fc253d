/*
 * Extends IChainEvents with document-load, external signing and timestamp callbacks;
 * TimestampResponse and SuppressDefault are arrays the implementer fills.
 */
namespace Collections {
	public interface IDocumentEvents: IChainEvents  {
		void FireDocumentLoaded(bool[] Cancel);
		void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
		void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
	}
}
