/*
 * Extends IChainElementStoreEvents with a message loaded notice, reference resolution and digest
 * results.
 */
namespace CadesSigning
{
    public interface IMessageEvents : IChainElementStoreEvents
    {


        void FireMessageLoaded(bool[] Cancel);


        void FireResolveReference(int ReferenceIndex, string URI);

        void FireReferenceValidated(int ReferenceIndex, string ID, string URI, string ReferenceType, bool DigestValid);
    }

};
