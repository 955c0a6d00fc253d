/*
 * Declares XML signature validation callbacks; FireError's int is named ReferenceIndex, not
 * ErrorCode. NoDocSignPKI, Tampered, CancelValidation and StopValidation are writable arrays,
 * while IsValid and ReferenceValid are input.
 */
namespace velsaNo {
  public interface JiN {
    void FireError(int ReferenceIndex, string Description);
    void FireDocumentLoaded(bool[] NoDocSignPKI);
    void FireReferenceValidated(int ReferenceIndex, string TransformAlgorithm, string HashAlgorithm, string ReferencedObject, bool ReferenceValid);
    void FireResolveReference(int ReferenceIndex, string Id);
    void FireSignatureFound(int SignatureIndex, string ObjectType, string KeyAlgorithm, byte[] Certificate, byte[] SigningTime, bool IsValid, bool[] Tampered, bool[] CancelValidation);
    /// <summary>
    /// The Validity parameter carries an ar attribute whose string differs from the parameter name.
    /// </summary>
    void FireSignatureValidated(int SignatureIndex, string ObjectType, string KeyAlgorithm, byte[] Certificate, byte[] SigningTime, [ar("XMLSignatureValidity")] int Validity, bool[] StopValidation);
    void FireNotification(string EventID, string EventParam);
  }
}
