/*
 * Adds message loading, reference resolution and a digest result for each reference to the members
 * inherited from IChainStoreEvents.
 */
namespace App.Events
{
    public interface IMessageVerificationEvents : IChainStoreEvents
    {
        void FireMessageLoaded(bool[] Cancel);
        void FireResolveReference(int ReferenceIndex, string URI);
        void FireReferenceValidated(int ReferenceIndex, string ID, string URI, string ReferenceType, bool DigestValid);
    }
}
