/*
 * Declares callbacks for a protected package: encryption info, per-file extraction start and
 * finish, passphrase requests, a signature notice, a choice when several files are found, progress
 * and external decryption.
 */
using System.ComponentModel;

namespace CadesSigning
{
    public interface IPackageEvents
    {

        void FireError(int ErrorCode, string Description);

        void FireEncryptionInfo(string KeyIDs, bool IntegrityProtected, bool PassphraseUsed);

        void FireFileExtractionStart(string Filename, string Timestamp, bool[] Skip);

        void FireFileExtractionFinish(string Filename, string Timestamp);

        /// <summary>
        /// The Passphrase and Skip arrays let the implementer supply a passphrase or skip;
        /// FireKeyPassphraseNeeded adds key and user identity.
        /// </summary>
        void FirePassphraseNeeded(string[] Passphrase, bool[] Skip);

        void FireSigned(string KeyIDs, int SignatureType);

        /// <summary>
        /// Proceed is set by the implementer when TarFilename holds several files.
        /// </summary>
        void FireMultipleFilesFound(string TarFilename, bool[] Proceed);

        void FireKeyPassphraseNeeded(string KeyID, string UserID, bool MainKey, string[] Passphrase, bool[] Skip);

        void FireProgress(long Current, long Total, bool[] Cancel);

        void FireExternalDecrypt(string OperationId, string Algorithm, string Pars, string EncryptedData, string[] Data);

        void FireNotification(string EventID, string EventParam);
    }

};
