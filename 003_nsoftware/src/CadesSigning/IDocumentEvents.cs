/*
 * Extends IChainElementStoreEvents with a document loaded notice carrying a writable Cancel,
 * reference resolution and per-reference digest results.
 */
namespace CadesSigning
{
    public interface IDocumentEvents : IChainElementStoreEvents
    {


        void FireDocumentLoaded(bool[] Cancel);

        void FireResolveReference(int ReferenceIndex, string URI);

        void FireReferenceValidated(int ReferenceIndex, string ID, string URI, string ReferenceType, bool DigestValid);
    }

};
