/*
 * Extends IChainStoreEvents with callbacks for document loading, external signing and timestamp
 * requests, whose array parameters return the implementer's values to the raiser.
 */
namespace App.Events
{
    public interface IDocumentSigningEvents : IChainStoreEvents
    {
        void FireDocumentLoaded(bool[] Cancel);
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
    }
}
