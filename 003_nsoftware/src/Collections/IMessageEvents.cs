/*
 * Extends IChainEvents with message-loaded, reference-resolution and digest-validation callbacks.
 */
namespace Collections {
	public interface IMessageEvents: IChainEvents  {
		void FireMessageLoaded(bool[] Cancel);
		void FireResolveReference(int ReferenceIndex, string URI);
		void FireReferenceValidated(int ReferenceIndex, string ID, string URI, string ReferenceType, bool DigestValid);
	}
}
