/*
 * Decryption callbacks. An implementer can pass a value back only through the CancelDecryption and
 * Data arrays; SaveExternalData just receives bytes.
 */
namespace CadesSigning
{
public interface IDecryptionEvents
{
    void FireError(int ErrorCode, string Description);

    void FireDecryptionInfoNeeded(bool[] CancelDecryption);

    void FireSaveExternalData(byte[] ExternalData);

    void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData, string[] Data);

    void FireNotification(string EventID, string EventParam);
}
}
