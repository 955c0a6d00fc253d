/*
 * Declares PDF decryption callbacks: document load, encryption details, and external decryption,
 * with Cancel, PasswordRequired and ClearPayload as writable slots.
 */
namespace velsaNo {
  public interface IPDFDecryptorEvents {
    void FireError(int ErrorCode, string Description);
    void FireEncrypted(bool Successfully, string Ciphersuite, byte[] CertFile, byte[] Data, bool ProcessedDataIsIdentical, bool[] Cancel);
    void FireDocumentLoaded(bool[] PasswordRequired);
    void FireExternalDecrypt(string Certificate, string Algorithm, string PKeyAlgorithm, string CipherPayload, string[] ClearPayload);
    void FireNotification(string EventID, string EventParam);
  }
}
