/*
 * Declares callbacks for reading protected messages: chain and signature results, requests for
 * decryption details, and external decryption, where the handler writes the decrypted text into
 * ClearPayload. In FireSignatureFound, IsValid is input only, while Tampered and Cancel are arrays
 * the handler can write.
 */
namespace velsaNo {
  public interface IMailReaderEvents {
    void FireChainValidated(string Subject, int ChainValidationResult, int ChainValidationDetails);
    void FireDecryptionInfoNeeded(string SignedObjectID, byte[] CertFile, byte[] KeyFingerprint);
    void FireError(int ErrorCode, string Description);
    void FireExternalDecrypt(string Certificate, string Algorithm, string PKeyAlgorithm, string CipherPayload, string[] ClearPayload);
    void FireSignatureFound(string SignedObjectID, byte[] CertFile, byte[] SignTime, bool IsValid, bool[] Tampered, bool[] Cancel);
    void FireSignatureValidated(string SignedObjectID, byte[] CertFile, byte[] SignTime, int ValidationResult);
    void FireNotification(string EventID, string EventParam);
  }
}
