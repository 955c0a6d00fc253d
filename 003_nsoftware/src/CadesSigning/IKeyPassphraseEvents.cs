/*
 * Declares callbacks for key passphrase requests, progress and external signing; the Passphrase
 * and Skip arrays return the implementer's answer for each key id.
 */
using System.ComponentModel;

namespace CadesSigning
{
    public interface IKeyPassphraseEvents
    {

        void FireError(int ErrorCode, string Description);

        void FireKeyPassphraseNeeded(string KeyID, string UserID, bool MainKey, string[] Passphrase, bool[] Skip);

        /// <summary>
        /// Parameter order here is Current then Total, the reverse of the directory and FTP
        /// progress members.
        /// </summary>
        void FireProgress(long Current, long Total, bool[] Cancel);

        void FireExternalSign(string OperationId, string HashAlgorithm, string Pars, string Data, string[] SignedData);

        void FireNotification(string EventID, string EventParam);
    }

};
