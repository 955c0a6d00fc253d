/*
 * Callbacks for verifying signatures in an XML document: loading, resolving references and
 * checking their digests, and finding and validating signatures, keyed by ReferenceIndex and
 * SigIndex.
 */
using Core;
namespace App.Events
{
    public interface IXmlDocumentEvents
    {
        void FireError(int ErrorCode, string Description);
        void FireDocumentLoaded(bool[] Cancel);
        void FireReferenceValidated(int ReferenceIndex, string ID, string URI, string RefType, bool DigestValid);
        void FireResolveReference(int ReferenceIndex, string URI);
        void FireSignatureFound(int SigIndex, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);
        /// <summary>
        /// The Label attribute on ValidationResult comes from Core, which is imported above.
        /// </summary>
        void FireSignatureValidated(int SigIndex, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, [Label("XMLSignatureValidity")]
         int ValidationResult);
        void FireNotification(string EventID, string EventParam);
    }
}
