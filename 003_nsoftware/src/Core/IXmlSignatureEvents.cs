// Written from its callers: the event sink Core.XmlVerifier hands its events to (XMLVerifier implements it).
// Its members are those of the copy in App.Items (App/Items/SecureBlackbox_II.cs, not built), in the namespace the callers name.
namespace Core
{
	public interface IXmlSignatureEvents
	{
		void FireError(int ErrorCode, string Description);
		void FireDocumentLoaded(bool[] Cancel);
		void FireReferenceValidated(int ReferenceIndex, string ID, string URI, string RefType, bool DigestValid);
		void FireResolveReference(int ReferenceIndex, string URI);
		void FireSignatureFound(int SigIndex, string EntityLabel, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);
		void FireSignatureValidated(int SigIndex, string EntityLabel, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, int ValidationResult, bool[] Cancel);
		void FireNotification(string EventID, string EventParam);
	}
}
