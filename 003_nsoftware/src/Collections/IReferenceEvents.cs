/*
 * Like IMessageEvents over IChainEvents, except that loading is reported through
 * FireDocumentLoaded.
 */
namespace Collections {
public interface IReferenceEvents: IChainEvents  {
	void FireDocumentLoaded(bool[] Cancel);
	void FireResolveReference(int ReferenceIndex, string URI);
	void FireReferenceValidated(int ReferenceIndex, string ID, string URI, string ReferenceType, bool DigestValid);
}

}
