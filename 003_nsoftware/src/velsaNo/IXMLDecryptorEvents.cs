/*
 * Declares XML decryption callbacks; Abort and ClearPayload are writable, and FireSaveExternalData
 * hands raw bytes to the handler.
 */
namespace velsaNo {
  public interface IXMLDecryptorEvents {
    void FireError(int ErrorCode, string Description);
    void FireDecryptionInfoNeeded(bool[] Abort);
    void FireSaveExternalData(byte[] DataToSave);
    void FireExternalDecrypt(string Certificate, string Algorithm, string PKeyAlgorithm, string CipherPayload, string[] ClearPayload);
    void FireNotification(string EventID, string EventParam);
  }
}
