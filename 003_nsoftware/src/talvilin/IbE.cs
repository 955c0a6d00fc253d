/*
 * Adds to IIy a loaded call with a writable bool[] and two reference callbacks.
 */
namespace talvilin
{

public interface IbE : IIy
{
	void FireDocumentLoaded(bool[] validResult);
	void FireResolveReference(int referenceIndex, string referenceURI);
	void FireReferenceValidated(int referenceIndex, string referenceURI, string referenceType, string digestAlgorithm, bool result);
}
}
