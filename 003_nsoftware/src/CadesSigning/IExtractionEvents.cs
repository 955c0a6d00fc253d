/*
 * Declares callbacks for extracting files: a before hook per file, an after notice, progress,
 * recipient lookup, password requests and signature discovery.
 */
using System.ComponentModel;

namespace CadesSigning
{
    public interface IExtractionEvents
    {

        void FireError(int ErrorCode, string Description);

        /// <summary>
        /// DataSource, LocalPath and Skip are arrays the implementer can write to for the file at
        /// Path.
        /// </summary>
        void FireBeforeExtractFile(string Path, long FileSize, int[] DataSource, string[] LocalPath, bool[] Skip);

        void FireAfterExtractFile(string Path, long FileSize, int DataSource);

        void FireProgress(long Processed, long Total, long OverallProcessed, long OverallTotal, bool[] Cancel);

        void FireRecipientFound(byte[] RecipientHash, bool CertFound);

        void FireDecryptionPasswordNeeded(string PasswordTarget, bool[] Cancel);

        /// <summary>
        /// ValidateSig and ValidateChain arrays let the implementer set both flags for the
        /// signature found.
        /// </summary>
        void FireSignatureFound(string IssuerRDN, byte[] SerialNumber, byte[] SubjectKeyID, bool CertFound, bool[] ValidateSig, bool[] ValidateChain);

        void FireNotification(string EventID, string EventParam);
    }

};
