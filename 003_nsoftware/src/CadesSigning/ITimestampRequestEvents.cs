/*
 * Extends IChainElementStoreEvents with document loaded, external signing and the same timestamp
 * request hook as ITimestampEvents.
 */
namespace CadesSigning
{
    public interface ITimestampRequestEvents : IChainElementStoreEvents
    {

        void FireDocumentLoaded(bool[] Cancel);

        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

        void FireTimestampRequest(string TSA, string TimestampRequest, string[] TimestampResponse, bool[] SuppressDefault);
    }

};
