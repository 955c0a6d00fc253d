/*
 * Mirrors IbE on IIy, except that the loaded callback is named FireMessageLoaded.
 */
namespace talvilin
{

public interface IuC : IIy
{
	void FireMessageLoaded(bool[] validResult);
	void FireResolveReference(int referenceIndex, string referenceURI);
	void FireReferenceValidated(int referenceIndex, string referenceURI, string referenceType, string digestAlgorithm, bool result);
}
}
