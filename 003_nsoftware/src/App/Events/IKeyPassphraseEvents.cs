/*
 * Passphrase requests name KeyID and UserID and say whether this is the main key; the implementer
 * writes Passphrase or Skip. The interface also carries progress, signing, error and notification
 * callbacks.
 */
namespace App.Events
{
    public interface IKeyPassphraseEvents
    {
        void FireError(int ErrorCode, string Description);
        void FireKeyPassphraseNeeded(string KeyID, string UserID, bool MainKey, string[] Passphrase, bool[] Skip);
        void FireProgress(long Current, long Total, bool[] Cancel);
        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);
        void FireNotification(string EventID, string EventParam);
    }
}
