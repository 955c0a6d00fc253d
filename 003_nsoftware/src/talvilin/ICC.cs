/*
 * Callbacks for checking XML signatures: a load result, per-reference resolution and validation,
 * and per-signature found and validated calls. The last two take a bool[] cancel slot that the
 * handler can set, and the validated call reports its result as an int.
 */
namespace talvilin
{

public interface ICC
{
	void FireError(int errorCode, string errorMessage);
	void FireDocumentLoaded(bool[] validResult);
	void FireReferenceValidated(int referenceIndex, string referenceURI, string referenceType, string digestAlgorithm, bool result);
	void FireResolveReference(int referenceIndex, string referenceURI);
	void FireSignatureFound(int signatureIndex, string id, string algorithm, byte[] signingTime, byte[] signingCertHash, bool publicKeyFound, bool[] skipSignature, bool[] cancel);
	void FireSignatureValidated(int signatureIndex, string id, string algorithm, byte[] signingTime, byte[] signingCertHash, [OE("XMLSignatureValidity")] int result, bool[] cancel);
	void FireNotification(string eventID, string eventParam);
}
}
