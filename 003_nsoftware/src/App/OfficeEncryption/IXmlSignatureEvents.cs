/*
 * Adds to IDocumentEvents load cancellation, reference resolution, and a per-reference report of
 * whether its digest matched.
 */
namespace App.OfficeEncryption {
public interface IXmlSignatureEvents : IDocumentEvents {
	void FireDocumentLoaded(bool[] Cancel);
	void FireResolveReference(int ReferenceIndex, string URI);
	void FireReferenceValidated(int ReferenceIndex, string ID, string URI, string ReferenceType, bool DigestValid);
}

} // end of namespace App.OfficeEncryption
