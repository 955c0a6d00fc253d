/*
 * FireDecryptionPasswordNeeded, like FireDecryptionInfoNeeded, signals back only through its
 * CancelDecryption array.
 */
namespace CadesSigning
{
public interface IDecryptionPasswordEvents
{
    void FireError(int ErrorCode, string Description);

    void FireDecryptionPasswordNeeded(bool[] CancelDecryption);

    void FireNotification(string EventID, string EventParam);
}
}
