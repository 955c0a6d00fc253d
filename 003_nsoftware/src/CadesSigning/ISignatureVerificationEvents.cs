/*
 * Declares callbacks for verifying a document signature: document loaded with Cancel, reference
 * resolution and digest results, and signature found and validated notices keyed by SigIndex.
 */
using System.ComponentModel;

namespace CadesSigning
{
    public interface ISignatureVerificationEvents
    {

        void FireError(int ErrorCode, string Description);



        void FireDocumentLoaded(bool[] Cancel);

        void FireReferenceValidated(int ReferenceIndex, string ID, string URI, string RefType, bool DigestValid);

        void FireResolveReference(int ReferenceIndex, string URI);

        void FireSignatureFound(int SigIndex, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSignature, bool[] ValidateChain);

        /// <summary>
        /// ElementName names this result XMLSignatureValidity, unlike the SignatureValidity label
        /// in ISignatureChainEvents.
        /// </summary>
        void FireSignatureValidated(int SigIndex, string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, [ElementName("XMLSignatureValidity")] int ValidationResult);

        void FireNotification(string EventID, string EventParam);
    }

};
